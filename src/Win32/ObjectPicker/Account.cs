namespace Obrotro.Win32.ObjectPicker
{
    /// <summary>
    /// The account that a <see cref="Sid"/> resolves to.
    /// </summary>
    internal sealed class Account
    {
        public Account(string name, string domain, Win32Api.SID_NAME_USE accountType)
        {
            Name = name;
            Domain = domain;
            AccountType = accountType;
        }

        public string Name { get; private set; }

        public string Domain { get; private set; }

        public Win32Api.SID_NAME_USE AccountType { get; private set; }
    }
}

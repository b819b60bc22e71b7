/*
 * Tests DsSingleContainerBrowser against a stubbed directory. Each test writes the directory as
 * tab-separated lines to a temporary file, points the stub at that file, and names the container
 * to pick through a second variable before each Show. The tests check which path comes back, which
 * containers reach the filter, and how EnableOkFunc affects the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.Win32.ObjectPicker;
using Obrotro.Windows;
using Xunit;

namespace Obrotro.Tests
{
    // Runs against stubs/dsuiext.c: the directory is a file, the container the user picks an
    // environment variable.
    public class DsSingleContainerBrowserTests : IDisposable
    {
        private const string Root = "LDAP://O=example";
        private const string Users = "LDAP://CN=Users,O=example";
        private const string Child = "LDAP://DC=child,O=example";

        /// <summary>
        /// Each test class instance gets its own temporary file, and Dispose deletes it.
        /// </summary>
        private readonly string _directory = Path.GetTempFileName();
        private readonly DsSingleContainerBrowser _browser = new DsSingleContainerBrowser();

        public DsSingleContainerBrowserTests()
        {
            // Each line holds path, object class and display name, which the filter receives as
            // displayName and objectClass, for example "Users container".
            File.WriteAllLines(_directory, new[]
            {
                Root + "\torganization\texample",
                Users + "\tcontainer\tUsers",
                Child + "\tdomainDNS\tchild",
            });
            Environment.SetEnvironmentVariable("DSUIEXT_STUB_DIRECTORY", _directory);
        }

        public void Dispose()
        {
            _browser.Dispose();
            File.Delete(_directory);
        }

        private bool Pick(string adsPath)
        {
            Environment.SetEnvironmentVariable("DSUIEXT_STUB_PICK", adsPath);
            // Show is reached through the interface. A zero owner handle shows the dialog without
            // a parent window.
            return ((IDialogHostComponent)_browser).Show(IntPtr.Zero);
        }

        [Fact]
        public void PickedContainerComesBackAsPath()
        {
            Assert.True(Pick(Users));
            Assert.Equal(Users, _browser.Path);
        }

        [Fact]
        public void FilterHidesContainersButNotTheRootOrADomain()
        {
            var asked = new List<string>();
            // The filter rejects every container it is asked about and records each one.
            _browser.FilterFunc = (adsPath, displayName, objectClass) =>
            {
                asked.Add(displayName + " " + objectClass);
                return false;
            };

            // Users is filtered out, so picking it fails. The root and the domain entry are never
            // passed to the filter, which leaves one recorded entry.
            Assert.False(Pick(Users));
            Assert.Equal(new[] { "Users container" }, asked);
            Assert.True(Pick(Root));
            Assert.True(Pick(Child));
            // Path holds the container from the last successful pick.
            Assert.Equal(Child, _browser.Path);
        }

        [Fact]
        public void EnableOkFuncReturningFalseCancels()
        {
            string selected = null;
            // EnableOkFunc receives the picked path; returning false makes Show report a cancel.
            _browser.EnableOkFunc = adsPath => { selected = adsPath; return false; };

            Assert.False(Pick(Users));
            Assert.Equal(Users, selected);
        }
    }
}

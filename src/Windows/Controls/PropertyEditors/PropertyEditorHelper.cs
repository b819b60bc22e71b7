/*
 * Works out the enabled, visible and text values a button actually shows by combining an
 * owner-level setting with an optional page-level override, and wraps calls to optional delegates.
 * A null page value means there is no override, so the owner value applies.
 */
using System;

namespace Obrotro.Windows.Controls.PropertyEditors
{
    internal static class PropertyEditorHelper
    {
        /// <summary>
        /// Example: allowed true, owner enabled true, owner visible true, page enabled null and
        /// page visible false give enabled true and visible false, so the result is false, because
        /// a hidden button is reported as disabled. An allowed value of false returns false before
        /// anything else is read.
        /// </summary>
        public static bool GetEffectiveButtonEnabledValue(
            bool ownerAllowedValue,
            bool ownerEnabledValue,
            bool ownerVisibleValue,
            bool? pageEnabledValue,
            bool? pageVisibleValue)
        {
            if (!ownerAllowedValue)
            {
                return false;
            }

            bool enabledValue = GetEffectiveBooleanValue(ownerEnabledValue, pageEnabledValue);
            bool visibleValue = GetEffectiveBooleanValue(ownerVisibleValue, pageVisibleValue);

            if (enabledValue)
            {
                return visibleValue;
            }

            return false;
        }

        public static bool GetEffectiveButtonVisibleValue(
            bool ownerValue,
            bool? pageValue)
        {
            return GetEffectiveBooleanValue(ownerValue, pageValue);
        }

        /// <summary>
        /// Precedence is page, then owner, then default. Null and empty strings both fall through
        /// to the next level.
        /// </summary>
        public static string GetEffectiveButtonTextValue(
            string defaultValue,
            string ownerValue,
            string pageValue)
        {
            if (!String.IsNullOrEmpty(pageValue))
            {
                return pageValue;
            }

            if (!String.IsNullOrEmpty(ownerValue))
            {
                return ownerValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Lets callers leave the delegate unset: a null action does nothing.
        /// </summary>
        public static void InvokeAction<TParameter>(Action<TParameter> action, TParameter parameter)
        {
            if (action != null)
            {
                action(parameter);
            }
        }

        /// <summary>
        /// A null func yields defaultValue. Exceptions thrown by func propagate to the caller.
        /// </summary>
        public static TResult InvokeFunc<TParameter, TResult>(Func<TParameter, TResult> func, TParameter parameter, TResult defaultValue)
        {
            if (func != null)
            {
                return func(parameter);
            }

            return defaultValue;
        }

        private static bool GetEffectiveBooleanValue(
            bool ownerValue,
            bool? pageValue)
        {
            if (!pageValue.HasValue)
            {
                return ownerValue;
            }

            return pageValue.Value;
        }
    }
}

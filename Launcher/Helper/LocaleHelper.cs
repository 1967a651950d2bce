/*
 * Turns a Linguagem value into a culture and applies it to the Language resource class and to the
 * current thread.
 */
using Launcher.Core.Resources;
using Launcher.Share;
using Launcher.Share.Extensions;
using System;
using System.Globalization;
using System.Threading;

namespace Launcher.Helper
{
    public static class LocaleHelper
    {
        // In this method we define Thread culture according to the selected language.
        public static void SetLocaleCulture(Linguagem lang)
        {
            try
            {
                // The enum's description is used as the IETF tag. If the platform does not
                // recognise the tag it throws, and the catch hands the exception to Write, leaving
                // every culture unchanged.
                var getCulture = CultureInfo.GetCultureInfoByIetfLanguageTag(lang.GetEnumDescription());

                if (getCulture != null)
                {
                    Language.Culture = getCulture;

                    Thread.CurrentThread.CurrentCulture = getCulture;
                    Thread.CurrentThread.CurrentUICulture = getCulture;
                }
            }
            catch (Exception ex)
            {
                ex.Write();
            }
        }
    }
}

/*
 * Looks up strings in .resources files in a LOC folder under the current working directory, using
 * cultureName as the base name. InitResource must run first. GetString turns any failure,
 * including a call before InitResource, into null.
 */
using System;
using System.IO;
using System.Resources;
using System.Text;

namespace selsaRix
{
    public static class StringResource
    {
        private const string languageExt   = ".resources";
        private static ResourceManager m_rm;

        public static void InitResource(string cultureName)
        {
            m_rm = ResourceManager.CreateFileBasedResourceManager(cultureName, Path.Combine(Environment.CurrentDirectory, "LOC"), null);
        }

        public static string GetString(string name)
        {
            string _result = null;

            try
            {
                _result = m_rm.GetString(name);
            }
            catch
            {
            }

            return _result;
        }
    }
}

/*
 * Prints the product name and version, then stores a language and skipped version for the current
 * user through RegistryHelper's config namespace, reads both back and shows the Controlled Folder
 * Access state.
 */
using System;
using DTEngine;
using JalraLia.NET.Common.Utils;

namespace Example
{
    // Stores the installer's language and skipped version for the current user, then reads them back.
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("{0} {1}", DTVersion.PRODUCT_NAME, DTVersion.VERSION_STRING);

            // The first command-line argument becomes the language, and "en" is used when no
            // argument is given.
            RegistryHelper.SetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.LANGUAGE, args.Length > 0 ? args[0] : "en");
            RegistryHelper.SetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.SKIP_VERSION, DTVersion.VERSION_STRING);

            // An empty default is passed, so a value that cannot be read prints as blank.
            Console.WriteLine("Language: {0}", RegistryHelper.GetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.LANGUAGE, ""));
            Console.WriteLine("Skipped version: {0}", RegistryHelper.GetString(RegistryHelper.CONFIG_NAMESPACE, RegistryHelper.SKIP_VERSION, ""));
            Console.WriteLine("Controlled Folder Access: {0}", RegistryHelper.GetWinDefenderControlledForlder());
        }
    }
}

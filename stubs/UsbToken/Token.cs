// Stand-in for the officer's USB token (a device). Usage:
//   mono UsbToken.exe <path to RENBELIX.UI.WinFormsApp.exe> [the utility's arguments, unchanged]
// Runs the utility in a new AppDomain in which the token is inserted (Lib.Harmony patches):
// key containers report Removable = true, CurrentUser\My lists the token's certificates with their
// private keys (loaded from the token image, a PFX whose password is the PIN), and the token
// provider's default key container holds the token's key.
// USBTOKEN_IMAGE = PFX path, or several joined by ':' for a token holding several certificates
// (default stubs/.out/token.pfx above this exe; "none" = no token),
// USBTOKEN_PIN = PIN (default 1234).
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using HarmonyLib;

namespace UsbToken
{
    public static class Token
    {
        static X509Certificate2[] certificates = new X509Certificate2[0];

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: mono UsbToken.exe <RENBELIX.UI.WinFormsApp.exe> [arguments]");
                return 2;
            }
            return Run(args[0], args.Skip(1).ToArray(), DefaultImage(), Environment.GetEnvironmentVariable("USBTOKEN_PIN") ?? "1234");
        }

        /// <summary>USBTOKEN_IMAGE, else stubs/.out/token.pfx in a folder above this assembly.</summary>
        public static string DefaultImage()
        {
            string image = Environment.GetEnvironmentVariable("USBTOKEN_IMAGE");
            if (!string.IsNullOrEmpty(image))
                return image;
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "stubs", ".out")))
                    return Path.Combine(dir.FullName, "stubs", ".out", "token.pfx");
            return "none";
        }

        /// <summary>Runs the utility in a new AppDomain with the token inserted; returns its exit code.</summary>
        public static int Run(string appExe, string[] args, string imagePath, string pin)
        {
            appExe = Path.GetFullPath(appExe);
            var setup = new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(appExe),
                ConfigurationFile = appExe + ".config"
            };
            AppDomain domain = AppDomain.CreateDomain("RENBELIX utility", null, setup);
            domain.SetData("UsbToken.Image", imagePath);
            domain.SetData("UsbToken.Pin", pin);
            // the utility's folder does not hold UsbToken/0Harmony: load them from here in that domain
            domain.CreateInstanceFrom(typeof(Token).Assembly.Location, typeof(Loader).FullName);
            domain.DoCallBack(InsertFromDomainData);
            return domain.ExecuteAssembly(appExe, args);
        }

        static void InsertFromDomainData()
        {
            var domain = AppDomain.CurrentDomain;
            Insert((string)domain.GetData("UsbToken.Image"), (string)domain.GetData("UsbToken.Pin"));
        }

        /// <summary>Inserts the token into the current AppDomain ("none" or a missing file: no token); the first image's key is the default container's.</summary>
        public static void Insert(string imagePath, string pin)
        {
            var image = new X509Certificate2Collection();
            foreach (string path in (imagePath ?? "none").Split(Path.PathSeparator).Where(File.Exists))
                image.Import(path, pin, X509KeyStorageFlags.Exportable);
            certificates = image.Cast<X509Certificate2>().Where(c => c.HasPrivateKey).ToArray();
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                store.Open(OpenFlags.ReadWrite); // CurrentUser\My exists on Windows; Mono makes it on first write open
            if (Harmony.HasAnyPatches("renbelix.usbtoken"))
                return;
            var harmony = new Harmony("renbelix.usbtoken");
            harmony.Patch(AccessTools.PropertyGetter(typeof(CspKeyContainerInfo), nameof(CspKeyContainerInfo.Removable)),
                postfix: new HarmonyMethod(typeof(Token), nameof(Removable)));
            harmony.Patch(AccessTools.PropertyGetter(typeof(X509Store), nameof(X509Store.Certificates)),
                postfix: new HarmonyMethod(typeof(Token), nameof(StoreCertificates)));
            harmony.Patch(AccessTools.Constructor(typeof(RSACryptoServiceProvider), new[] { typeof(int), typeof(CspParameters) }),
                postfix: new HarmonyMethod(typeof(Token), nameof(DefaultContainer)));
        }

        static void Removable(ref bool __result) => __result = true;

        static void StoreCertificates(X509Store __instance, X509Certificate2Collection __result)
        {
            if (__instance.Location == StoreLocation.CurrentUser && __instance.Name == "My")
                foreach (var certificate in certificates)
                    if (!__result.Contains(certificate)) // Mono hands back the same collection each time
                        __result.Add(certificate);
        }

        // the token provider's default key container is the token's (first) key
        static void DefaultContainer(RSACryptoServiceProvider __instance, CspParameters __1)
        {
            if (certificates.Length > 0 && (__1.Flags & CspProviderFlags.UseDefaultKeyContainer) != 0)
                __instance.ImportParameters(certificates[0].GetRSAPrivateKey().ExportParameters(true));
        }

        /// <summary>Created in the new domain only to load UsbToken.exe (and 0Harmony beside it) there.</summary>
        public class Loader { }
    }
}

using System.Diagnostics;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace ASADedicatedManager
{
    /// <summary>
    /// Manages the creation and installation of the self-signed certificate for the API server.
    /// </summary>
    public static class CertificateManager
    {
        // Certificate file name and password
        private const string CertificateFileName = "ApiServerCertificate.pfx";
        /// <summary>
        /// The same password must be used for export and for reload, or the saved PFX cannot be
        /// opened.
        /// </summary>
        private const string CertificatePassword = "CERTIFICATE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Gets the certificate from the application data folder, or creates a new one if not found.
        /// </summary>
        /// <returns>The loaded or newly created certificate.</returns>
        public static X509Certificate2 GetOrCreateCertificate()
        {
            // Define the folder where you want to save the certificate
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ASADedicatedManager");
            // This folder path must match the one the other managers use under application data.
            string certFilePath = Path.Combine(folderPath, CertificateFileName);

            // An existing file is reused while it is valid; once its one-year validity ends a new
            // certificate is created, installed and saved over it.
            X509Certificate2 existingCert = File.Exists(certFilePath) ? new X509Certificate2(certFilePath, CertificatePassword, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet) : null;
            if (existingCert != null && existingCert.NotAfter > DateTime.Now)
            {
                // Load the certificate if it exists
                return existingCert;
            }
            else
            {
                // Create a new self-signed certificate
                X509Certificate2 newCert = CreateSelfSignedCertificate();

                // Install the new certificate in the system store
                InstallCertificate(newCert);

                // Ensure the directory exists
                Directory.CreateDirectory(folderPath);

                // Save the new certificate to a file
                File.WriteAllBytes(certFilePath, newCert.Export(X509ContentType.Pfx, CertificatePassword));

                // The order is create, install in the machine store, then save, so a failed write
                // still leaves the certificate installed and the next run creates and installs
                // another one.
                return newCert;
            }
        }

        /// <summary>
        /// Creates a self-signed certificate.
        /// </summary>
        private static X509Certificate2 CreateSelfSignedCertificate()
        {
            // Create an RSA key
            using (RSA rsa = RSA.Create(2048))
            {
                // Create a CertificateRequest
                CertificateRequest request = new CertificateRequest(
                    "CN=localhost",
                    rsa,
                    HashAlgorithmName.SHA256,
                    RSASignaturePadding.Pkcs1);

                // Add extensions if necessary
                request.CertificateExtensions.Add(
                    new X509KeyUsageExtension(
                        X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));

                // Set validity
                DateTimeOffset notBefore = DateTimeOffset.UtcNow.AddDays(-1);
                // Validity starts one day back to allow for clock skew, so the certificate lasts
                // one year from yesterday: created on day D, it runs from D-1 to D-1 plus one
                // year.
                DateTimeOffset notAfter = notBefore.AddYears(1);

                // Create the self-signed certificate
                X509Certificate2 certificate = request.CreateSelfSigned(notBefore, notAfter);

                // Re-import with exportable private key
                X509Certificate2 exportableCert = new X509Certificate2(
                    certificate.Export(X509ContentType.Pfx, CertificatePassword),
                    CertificatePassword,
                    X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet)
                {
                    FriendlyName = "ASADedicatedManager Self-Signed Certificate"
                };

                // A certificate built by CreateSelfSigned holds an ephemeral key, so it is
                // round-tripped through PFX with PersistKeySet to get a key that can be exported
                // and stored, kept in the machine key set where the https binding can reach it.
                return exportableCert;
            }
        }

        /// <summary>
        /// Installs the certificate into the system's certificate store.
        /// </summary>
        public static void InstallCertificate(X509Certificate2 certificate)
        {
            // Installs into LocalMachine\My, where the https binding looks; this needs an administrator.
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                store.Close();
            }
        }

        /// <summary>
        /// Retrieves the certificate thumbprint.
        /// </summary>
        public static string GetCertificateThumbprint(X509Certificate2 certificate)
        {
            // Normalizes to uppercase hex with no spaces, the form the hex check in
            // BindCertificateToPort expects.
            return certificate.Thumbprint.Replace(" ", "").ToUpper();
        }

        /// <summary>
        /// Binds the certificate to the specified address and port using netsh.
        /// </summary>
        public static void BindCertificateToPort(string thumbprint, string ipPort, string appId)
        {
            // Only accept well-formed values so nothing extra reaches the netsh arguments
            if (string.IsNullOrEmpty(thumbprint) || !thumbprint.All(Uri.IsHexDigit) ||
                string.IsNullOrEmpty(ipPort) || ipPort.Any(ch => char.IsWhiteSpace(ch) || ch == '"') ||
                !Guid.TryParse(appId, out _))
            {
                // Bad input is only logged to the console; the caller gets no signal that nothing
                // was bound.
                Console.WriteLine("Invalid certificate binding parameters.");
                return;
            }

            // The doubled braces produce literal braces, so the appid goes out as {guid}.
            string netshCommand = $"http add sslcert ipport={ipPort} certhash={thumbprint} appid={{{appId}}}";

            // The runas verb only takes effect with UseShellExecute = true; with false set here,
            // netsh runs with the current process's rights.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "netsh",
                Arguments = netshCommand,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                Verb = "runas"
            };

            // add does not replace a binding the port already has, such as one to an expired
            // certificate, so that binding is removed first; on an unbound port this only fails.
            using (Process deleteProcess = Process.Start(new ProcessStartInfo("netsh", $"http delete sslcert ipport={ipPort}") { UseShellExecute = false, CreateNoWindow = true }))
            {
                deleteProcess.WaitForExit();
            }

            using (Process process = Process.Start(psi))
            {
                // Output is read to the end before WaitForExit so a full output buffer cannot
                // deadlock the two processes.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Console.WriteLine(output);
            }
        }
    }
}

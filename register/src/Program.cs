using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Logger;
using System.IO;
using System.Diagnostics;

namespace register
{
    class Program
    {
        static void Main(string[] args)
        {
            // One argument forces registration. register.txt is written only at the end, so a run
            // that throws before then registers again on the next start.
            if (args.Length == 1 || !File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"\register.txt"))
            {
                try
                {
                    var os = Environment.OSVersion;

                    string hostsPath = @"hosts";
                    // On Win32NT the file is SystemRoot\system32\drivers\etc\hosts; on other
                    // platforms it is SystemRoot\hosts.
                    if (os.Platform == PlatformID.Win32NT)
                        hostsPath = @"system32\drivers\etc\hosts";
                    string hostsFile = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), hostsPath);
                    // Contains compares whole lines exactly, so a line with other spacing or a
                    // trailing comment is not matched and a second entry is added. The leading
                    // "\r\n" keeps the entry off a last line that has no newline.
                    if (!File.ReadAllLines(hostsFile).Contains("127.0.0.1 uniplugin.brinotia.vn"))
                        File.AppendAllText(hostsFile, "\r\n127.0.0.1 uniplugin.brinotia.vn");

                }
                catch (Exception e)
                {
                    MessageBox.Show("Không thể khởi tạo dịch vụ. Bạn vui lòng tạm dừng chương trình diệt virus cho lần đầu chạy ứng dụng");
                    // Rethrown so that register.txt is not written.
                    throw e;
                }

                SetupSsl(9876);
                File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + @"\register.txt", "true");
            }
        }


        public static bool SetupSsl(int port)
        {
            X509Store store = new X509Store(
                    StoreName.Root,
                    StoreLocation.LocalMachine);
            // The pfx path is relative, so it is resolved against the current directory, not
            // BaseDirectory. MachineKeySet and PersistKeySet keep the private key in the machine
            // store after this object is gone, where the netsh binding can reach it.
            try
            {
                //load the pfx certificate

                var x509 = new X509Certificate2("uniplugin.pfx", "<PFX_PASSWORD>", X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);

                store.Open(OpenFlags.ReadWrite);
                store.Add(x509);
            }
            catch (Exception ex)
            {
                Log.println(ex.StackTrace);
            }
            finally
            {
                if (store != null)
                    store.Close();
            }

            X509Store store1 = new X509Store(
                    StoreName.Root,
                    StoreLocation.LocalMachine);

            store1.Open(OpenFlags.ReadWrite);
            try
            {
                foreach (var cert in store1.Certificates)
                {
                    string certHash = cert.GetCertHashString();
                    // The subject is compared exactly, and only the first match is bound, because
                    // the method returns from inside the loop.
                    if (cert.Subject.Equals("CN=uniplugin.brinotia.vn"))
                    {
                        try
                        {
                            SetupSSLCert(certHash, port);
                            SetupACL(port);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            Log.println(ex.StackTrace);
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.println(ex.StackTrace);
                return false;
            }
            finally
            {
                if (store1 != null)
                    store1.Close();
            }
            // Reached only when no Root certificate has that subject, and it still answers true.
            return true;
        }


        /**
         *  This method extract assembly GUID, which will be used as application ID,
         *  later used to identify which http api belongs to this app.
         */
        public static string getGUID()
        {
            // Index 0 throws when the assembly has no GuidAttribute. netsh expects the appid in
            // braces.
            GuidAttribute attribute = (GuidAttribute)typeof(Program).Assembly.GetCustomAttributes(typeof(GuidAttribute), true)[0];
            string returnString = "{" + attribute.Value + "}";
            return returnString;
        }

        //https://msdn.microsoft.com/en-us/library/ms733791.aspx
        public static void SetupSSLCert(string certHash, int port)
        {
            // certstorename=Root must name the store the certificate was added to.
            Process p = new Process();

            // Setup SSL Cert
            p.StartInfo = new ProcessStartInfo
            {
                FileName = "netsh",
                Arguments =
                    String.Format(
                        "http add sslcert certstorename=Root ipport=127.0.0.1:{1} certhash={0} appid={2}",
                        certHash, port,
                        getGUID()),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow  = true
            };
            p.Start();

            // Output is read to the end so netsh has finished before the ACL step. The exit code
            // is never checked, so a failure shows only in the log.
            while (!p.StandardOutput.EndOfStream)
            {
                string line = p.StandardOutput.ReadLine();
                Log.println("SSL: " + line);
            }

        }

        public static void SetupACL(int port)
        {
            Process p = new Process();
            // Grant permission to use https://127.0.0.1:port to non-admin account
            p.StartInfo = new ProcessStartInfo
            {
                FileName = "netsh",
                Arguments = String.Format("http add urlacl url=https://127.0.0.1:{0}/ user=everyone", port),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            p.Start();

            while (!p.StandardOutput.EndOfStream)
            {
                string line = p.StandardOutput.ReadLine();
                Log.println("ACL: " + line);
            }
        }
    }
}

// Stand-in for Windows' certificate selection dialog (X509Certificate2UI, unimplemented in Mono): it answers
// the first certificate offered, or none when none is offered, as if the user had picked it or cancelled.
namespace System.Security.Cryptography.X509Certificates
{
    public static class X509Certificate2UI
    {
        public static X509Certificate2Collection SelectFromCollection(X509Certificate2Collection certificates, string title, string message, X509SelectionFlag selectionFlag)
        {
            X509Certificate2Collection selected = new X509Certificate2Collection();
            if (certificates.Count > 0)
                selected.Add(certificates[0]);
            return selected;
        }
    }
}

using System.Web.Optimization;

namespace SyneLin
{
    /// <summary>
    /// Bundle registration hook; it adds nothing to the collection passed in.
    /// </summary>
    public class BundleConfig
    {
        // For more information on bundling, visit https://go.microsoft.com/fwlink/?LinkId=301862
        public static void RegisterBundles(BundleCollection bundles)
        {
           
        }
    }
}

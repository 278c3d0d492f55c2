// Stand-in for System.Web.Optimization (served by no registry): BundleConfig.cs only names the type.
namespace System.Web.Optimization
{
    public class BundleCollection
    {
    }
}

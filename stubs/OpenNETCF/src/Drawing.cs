// Stand-in for OpenNETCF.Drawing (Smart Device Framework): the alignment ButtonEx takes, with
// System.Drawing's values; OpenNETCF.Drawing.Imaging is named by a using-directive only.
namespace OpenNETCF.Drawing
{
	public enum ContentAlignment
	{
		MiddleLeft = System.Drawing.ContentAlignment.MiddleLeft,
		MiddleCenter = System.Drawing.ContentAlignment.MiddleCenter,
	}
}

namespace OpenNETCF.Drawing.Imaging
{
	// Nothing of this namespace is used; this keeps it present.
	internal sealed class NamespacePresent
	{
	}
}

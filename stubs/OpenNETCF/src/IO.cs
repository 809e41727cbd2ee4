// Stand-in for OpenNETCF.IO and the rest of the Smart Device Framework's small helpers
// (StorageCard, EnumEx, the OpenNETCF.Net namespace). The device root is the host's root:
// `\File Store\X` and the CE-relative `File Store\X` are both `/File Store/X` here.
using System;
using System.IO;

namespace OpenNETCF.IO
{
	public sealed class StorageCard
	{
		// The storage cards mounted at the device root, by folder name (e.g. "Storage Card").
		public static string[] GetStorageCardNames()
		{
			string[] cards = Directory.GetDirectories("/", "Storage Card*");
			for (int i = 0; i < cards.Length; i++)
				cards[i] = Path.GetFileName(cards[i]);
			return cards;
		}
	}

	internal static class DevicePath
	{
		public static string ToHost(string path)
		{
			if (path == null)
				return null;
			path = path.Replace('\\', '/');
			return path.StartsWith("/") ? path : "/" + path;
		}
	}
}

namespace OpenNETCF
{
	public sealed class EnumEx
	{
		public static Array GetValues(Type enumType)
		{
			return Enum.GetValues(enumType);
		}
	}
}

namespace OpenNETCF.Net
{
	// Nothing of this namespace is used; this keeps it present.
	internal sealed class NamespacePresent
	{
	}
}

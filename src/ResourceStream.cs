using System.IO;

// Hands the resource stream on as a MemoryStream without decoding it.
internal sealed class ResourceStream
{
	internal static MemoryStream ToMemoryStream(Stream stream)
	{
		MemoryStream memoryStream = new MemoryStream();
		stream.CopyTo(memoryStream);
		memoryStream.Position = 0;
		return memoryStream;
	}
}

using System.IO;

// Hands the resource stream on as a MemoryStream without decoding it.
internal sealed class tjvih
{
	internal static MemoryStream jglfc(Stream stream)
	{
		MemoryStream memoryStream = new MemoryStream();
		stream.CopyTo(memoryStream);
		memoryStream.Position = 0;
		return memoryStream;
	}
}

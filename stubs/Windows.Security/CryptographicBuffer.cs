// Stand-in for the WinRT buffer types that the Windows Hello stand-in (KeyCredentialManager.cs)
// signs: a buffer is a byte array.
using System.Text;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        byte[] Data { get; }
    }

    internal class Buffer : IBuffer
    {
        public byte[] Data { get; }
        public Buffer(byte[] data) => Data = data;
    }
}

namespace Windows.Security.Cryptography
{
    public enum BinaryStringEncoding
    {
        Utf8
    }

    public static class CryptographicBuffer
    {
        public static IBuffer ConvertStringToBinary(string value, BinaryStringEncoding encoding)
        {
            return new Windows.Storage.Streams.Buffer(Encoding.UTF8.GetBytes(value));
        }
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static byte[] ToArray(this IBuffer buffer) => (byte[])buffer.Data.Clone();
    }
}

/*
 * Contract for computing a SHA-1 string for file bytes and checking bytes against one.
 */
namespace LorreLio.Interfaces.AppServices
{
    public interface ISHA1Service
    {
        bool SHAMatch(byte[] file, string sha1);
        string GetSHA1(byte[] file);
    }
}

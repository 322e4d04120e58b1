/*
 * Declares an asynchronous step that takes image bytes and a file name and returns corrected image
 * bytes.
 */
using System.Threading.Tasks;

namespace LorreLio.Interfaces
{
    public interface ICorrectImageOrientation
    {
        Task<byte[]> CorrectOrientation(byte[] imageData, string filename);
    }
}

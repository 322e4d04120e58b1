/*
 * Uploads a byte array as a new block blob named with a fresh GUID plus ".jpg" into the container
 * addressed by a SAS URI, and returns the blob reference.
 */
using System;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage;

namespace LorreLio.Services
{
    public class BlobStorageService
    {
        public BlobStorageService()
        {

        }

        public static async Task<CloudBlockBlob> SaveBlockBlob(string sas, byte[] blob)
        {
            // The sas string must be a complete container URI, because the Uri constructor throws
            // on a malformed one.
            CloudBlobContainer blobContainer = new CloudBlobContainer(new Uri(sas));
            var fileName = Guid.NewGuid().ToString() + ".jpg";
            CloudBlockBlob blockBlob = blobContainer.GetBlockBlobReference(fileName);

            await blockBlob.UploadFromByteArrayAsync(blob,0,blob.Length);

            return blockBlob;
        }
    }
}

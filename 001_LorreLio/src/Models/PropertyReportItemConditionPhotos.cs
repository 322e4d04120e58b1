/*
 * Stores one report photo for an inventory item and room as a SQLite row, held either as raw bytes
 * or as a path, and turns it into an image for display.
 */
using System;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using LorreLio.Database;
using LorreLio.Service;
using System.IO;

namespace LorreLio.Models
{
    public class PropertyReportItemConditionPhotos : BaseEntity, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public Guid InventoryId { get; set; }

        public Guid ReportId { get; set; }

        public string ReportType { get; set; }

        public byte[] PhotoBinary { get; set; }

        public string PhotoUrl { get; set; }

        public Guid RoomId { get; set; }


        /// <summary>
        /// Prefers the stored bytes, then ImageService.GetFromDisk's result for PhotoUrl. Unlike
        /// the summary view models, it returns null rather than a placeholder when neither yields
        /// an image.
        /// </summary>
        [Ignore, JsonIgnore]
        public ImageSource PhotoImageSource
        {
            get
            {
                if (PhotoBinary != null)
                    return ImageSource.FromStream(() => new MemoryStream(PhotoBinary));
                else if (!string.IsNullOrWhiteSpace(PhotoUrl))
                {
                    // try to grab the file from local storage
                    var imageFromDisk = ImageService.GetFromDisk(PhotoUrl);
                    if (imageFromDisk != null)
                        return imageFromDisk;
                }
                return null;
            }
        }
    }

}

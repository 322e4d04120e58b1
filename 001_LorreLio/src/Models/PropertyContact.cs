/*
 * Contact linked to a property by PropertyUUID, with photo and role data. Image picks a picture
 * from, in order: stored bytes, a disk image for PhotoUrl, or a fallback based on role.
 * ContactType defaults to Agent, its first member, so a contact whose type is never set gets the
 * agent fallback.
 */
using LorreLio.Database;
using LorreLio.Service;
using LorreLio.ViewModels;
using Newtonsoft.Json;
using SQLite;
using System;
using Xamarin.Forms;

namespace LorreLio.Models
{
    public class PropertyContact : BaseEntity,IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; } = null;
        public Guid? PropertyUUID { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        public bool ReportHeader { get; set; }
        public byte[] PhotoBinary { get; set; }
        public string PhotoUrl { get; set; }
        public ContactTypes ContactType { get; set; }
        public bool IsPrimaryContact { get; set; }
        /// <summary>
        /// Fallback when neither bytes nor a disk image are found: placeholderproperty.png for
        /// Agent, unknown.png for every other type.
        /// </summary>
        [JsonIgnore,Ignore]
        public ImageSource Image { 
        get
            {
                if(PhotoBinary!=null)
                {
                    return ImageSource.FromStream(() =>
                    {
                        return new System.IO.MemoryStream(PhotoBinary);

                    });
                }
                else if(!string.IsNullOrWhiteSpace(PhotoUrl))
                {
                    var returned = ImageService.GetFromDisk(PhotoUrl);
                    if (returned != null)
                        return returned;
                }
                return ContactType != ContactTypes.Agent ? ImageSource.FromFile("unknown.png") : ImageSource.FromFile("placeholderproperty.png");

            }
            set => image = value;
        }
        [JsonIgnore]
        private ImageSource image;
        public enum ContactTypes
        {
            Agent,
            Landlord,
            Tenant,
            Clerk
        }
    }
}

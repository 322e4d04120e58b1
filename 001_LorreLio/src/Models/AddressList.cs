/*
 * Holds one address entry: its first line, map position, a type and an identifier.
 */
using System;
using Xamarin.Forms.Maps;

namespace LorreLio.Models
{
    public class AddressList
    {
        public string FirstLine { get; set; }
        public Position point { get; set; }
        public string Type { get; set; }
        public string Id { get; set; }
    }
}

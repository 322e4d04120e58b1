using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LorreLio.ContractResolver
{
    /// <summary>
    /// Leaves byte[] properties (stored photos and signatures) out of the serialised payload.
    /// </summary>
    public class IgnoreByteArrayResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (property.PropertyType == typeof(byte[]))
                property.ShouldSerialize = _ => false;
            return property;
        }
    }
}

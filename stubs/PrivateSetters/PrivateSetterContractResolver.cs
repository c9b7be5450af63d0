// Stand-in for JsonNet.PrivateSettersContractResolvers: a Json.NET contract resolver that lets
// deserialisation fill properties whose setters are not public (Verify's server config).
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonNet.PrivateSettersContractResolvers
{
    public class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (!property.Writable)
            {
                var propertyInfo = member as PropertyInfo;
                property.Writable = propertyInfo != null && propertyInfo.GetSetMethod(true) != null;
            }
            return property;
        }
    }
}

/*
 * Newtonsoft.Json contract resolver that leaves named properties out of serialization. Names added
 * through IgnoreProperty are matched exactly against each property's JSON name, so a renamed
 * property must be listed under its JSON name.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MELDERIA.Desktop.Common.Utils
{
	public class PropertyIgnoreSerializerContractResolver : DefaultContractResolver
	{
		private readonly List<string> _ignores;

		public PropertyIgnoreSerializerContractResolver()
		{
			_ignores = new List<string>();
		}

		public void IgnoreProperty(params string[] jsonPropertyNames)
		{
			foreach (var prop in jsonPropertyNames)
			{
				_ignores.Add(prop);
			}
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);

			if (this.IsIgnored(jsonProperty.PropertyName))
			{
				// Both flags are set: Ignored takes the property out of the contract, and
				// ShouldSerialize also blocks it from being written.
				jsonProperty.ShouldSerialize = i => false;
				jsonProperty.Ignored = true;
			}

			return jsonProperty;
		}

		private bool IsIgnored(string jsonPropertyName)
		{
			return _ignores.Contains(jsonPropertyName);
		}
	}
}

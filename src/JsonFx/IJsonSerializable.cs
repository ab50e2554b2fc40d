/*
 * Lets a type read and write its own JSON; WriteDelegate writes one typed value through a writer.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;

#endregion Using Directives

namespace JsonFx
{
	public interface IJsonSerializable
	{
		#region Methods

		void ReadJson(JsonReader reader);

		void WriteJson(JsonWriter writer);

		#endregion Methods
	}

	public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}

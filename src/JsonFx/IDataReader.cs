/*
 * Reads text from a TextReader into an object of a requested type, for one content type.
 */
#region Using Directives

using System.IO;

#endregion Using Directives


namespace JsonFx
{
	public interface IDataReader
	{
		#region Properties

		string ContentType
		{
			get;
		}

		#endregion Properties

		#region Methods

		object Deserialize(TextReader input, System.Type data);

		#endregion Methods
	}
}

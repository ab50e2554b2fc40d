#region Using Directives

using System.IO;
using System.Text;

#endregion Using Directives

namespace JsonFx
{
	/// <summary>
	/// Provides methods writing .NET obejcts in a consumable format.
	/// </summary>
	/// <remarks>
	/// This interface is not in spec, but provides a generic facility for implementing custom data encoders.
	/// </remarks>
	public interface IDataWriter
	{
		#region Properties

		/// <summary>
		/// Gets the content encoding used in the content-type header.
		/// </summary>
		Encoding ContentEncoding
		{
			get;
		}

		/// <summary>
		/// Gets the content-type header for the data format.
		/// </summary>
		string ContentType
		{
			get;
		}

		/// <summary>
		/// Gets the appropriate extension for the data format.
		/// </summary>
		string FileExtension
		{
			get;
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Writes data to output. ContentType, ContentEncoding and FileExtension describe what this
		/// writes, so they must agree with its output.
		/// </summary>
		void Serialize(TextWriter output, object data);

		#endregion
	}
}

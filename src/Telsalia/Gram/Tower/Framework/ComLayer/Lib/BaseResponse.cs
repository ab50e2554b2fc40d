namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	public class BaseResponse
	{
		/// <summary>
		/// Rules.done sets this true on every locally answered request.
		/// </summary>
		public bool success;
	}
}

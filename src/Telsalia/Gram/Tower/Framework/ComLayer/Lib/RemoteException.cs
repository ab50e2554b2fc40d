namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	public class RemoteException
	{
		public int errorCode;
		public string message;
		public string type;
		public string rootCause;

		public RemoteException()
		{
		}

		public RemoteException(string i_type, string i_message, string i_rootCause = null)
		{
			// Locally built errors carry code 1; the parameterless constructor leaves it 0.
			errorCode = 1;
			type = i_type;
			message = i_message;
			rootCause = i_rootCause;
		}

		public override string ToString()
		{
			return type + " (" + errorCode + "): " + message + (rootCause != null ? " [" + rootCause + "]" : "");
		}
	}
}

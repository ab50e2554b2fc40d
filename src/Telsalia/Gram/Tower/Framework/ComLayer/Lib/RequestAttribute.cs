using System;

namespace Telsalia.Gram.Tower.Framework.ComLayer.Lib
{
	[AttributeUsage(AttributeTargets.Class)]
	public class RequestAttribute : Attribute
	{
		private string m_handle;
		private EnumRequestPolicy m_policy;

		public RequestAttribute(string i_handle, EnumRequestPolicy i_policy)
		{
			m_handle = i_handle;
			m_policy = i_policy;
		}

		public string GetHandle()
		{
			return m_handle;
		}

		public static EnumRequestPolicy GetPolicy(Type i_requestType)
		{
			if (i_requestType != null)
			{
				// Inherit is true, so a subclass of a marked request gets its policy.
				RequestAttribute l_attr = (RequestAttribute)Attribute.GetCustomAttribute(i_requestType, typeof(RequestAttribute), true);
				if (l_attr != null)
				{
					return l_attr.m_policy;
				}
			}
			// Null types and types without the attribute fall back to SKIP_IF_OFLINE.
			return EnumRequestPolicy.SKIP_IF_OFLINE;
		}
	}
}

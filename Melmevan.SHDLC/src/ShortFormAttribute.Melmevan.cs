using System;

namespace Melmevan.SHDLC
{
	/// <summary>
	/// Short form attribute class.<br/>
	/// Can be used as attribute for enum entries to assign short form strings.
	/// </summary>
    [AttributeUsage(AttributeTargets.Field)]
	public class ShortFormAttribute : System.Attribute
    {
		/// <summary>
		/// Short form attribute class description:<br/>
		/// Can be used as attribute for enum entries to assign short form strings.
		/// </summary>
		/// <param name="aShortForm">Short form as string.</param>
        public ShortFormAttribute(string aShortForm)
        {
            _ShortFormString = aShortForm;
        }

		/// <summary>
		/// The short form string of this attribute.
		/// </summary>
        public string ShortFormString
        {
            get { return _ShortFormString; }
        }
        private readonly string _ShortFormString;
    }
}

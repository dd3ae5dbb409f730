/*
 * Holds the iTextSharp rectangle where a visible PDF signature is drawn.
 */
namespace RENBELIX.Application.Encryption
{
	public class SignatureAppearance
	{
		public iTextSharp.text.Rectangle AppearanceRectangle { get; set; }
	}
}

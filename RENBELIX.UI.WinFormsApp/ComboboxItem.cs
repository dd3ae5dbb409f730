/*
 * Pairs an integer ID with text; ToString returns Text, so lists display it.
 */
namespace RENBELIX.UI.WinFormsApp
{
    public class ComboboxItem
    {
        public int ID { get; set; }
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}

namespace RENBELIX.UI.WinFormsApp
{
    public class RequestManager
    {
    }
}

// Stand-in for Microsoft.Maui.Controls.ContentPage (MAUI is not served here): the type of UHostComms.parentPage.
namespace Microsoft.Maui.Controls
{
    /// <summary>
    /// Empty, unlike MAUI's ContentPage, which has Content and Title.
    /// </summary>
    public class ContentPage
    {
    }
}

/*
 * Base class for master pages, exposing one shared, settable path for the static files folder.
 */
namespace FT
{
    public class BaseMaster : System.Web.UI.MasterPage
    {
        public static string FILESFolder = "/Files/";
    }
}

namespace ASP
{
    // The application class that the .designer.cs files name for their ApplicationInstance property.
    public class global_asax : System.Web.HttpApplication
    {
    }
}

using System;
using System.Reflection;
using System.Web;
using System.Web.UI;

namespace renveNia.CMS.Tests
{
    // Inside the hosted context: a page object joined to the current request, its controls filled in.
    public static class Pages
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Open<T>(params object[] controls) where T : Page, new()
        {
            T page = new T();
            // SetContext is non-public; it ties the page to the current request and response
            // without running the page lifecycle.
            typeof(Page).GetMethod("SetContext", Members).Invoke(page, new object[] { HttpContext.Current });
            // A form that carries a file is a postback, when FileUpload reads its file (Mono's Page keeps this in isPostBack).
            if (HttpContext.Current.Request.Files.Count > 0) typeof(Page).GetField("isPostBack", Members).SetValue(page, true);
            // The controls come in ID/control pairs.
            for (int i = 0; i < controls.Length; i += 2)
            {
                Control control = (Control)controls[i + 1];
                control.ID = (string)controls[i];
                page.Controls.Add(control);
                // GetField with NonPublic does not return private fields of base classes, so each
                // type is searched with DeclaredOnly in turn.
                for (Type t = typeof(T); t != null; t = t.BaseType)
                {
                    FieldInfo field = t.GetField(control.ID, Members | BindingFlags.DeclaredOnly);
                    if (field != null) { field.SetValue(page, control); break; }
                }
            }
            return page;
        }

        // Runs the page's Button1_Click, as the posted form's button does.
        public static string Click(Page page)
        {
            page.GetType().GetMethod("Button1_Click", Members).Invoke(page, new object[] { page, EventArgs.Empty });
            // Returns "" to fit Call's action; the page's own output reaches the Reply through the
            // response.
            return "";
        }
    }
}

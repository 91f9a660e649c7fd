using System.Web;
using System.Web.UI;

namespace CyriRo
{
    /// <summary>
    /// Radio cell rendered inside a ListItem row, which must itself sit directly in a List; the
    /// casts in Render and Value depend on that nesting.
    /// </summary>
    public class LIRadio : Control, INamingContainer, IPostBackDataHandler
    {
        protected override void Render(HtmlTextWriter writer)
        {
            // Grandparent cast throws if this control is not placed as List > ListItem > LIRadio.
            List list = (List)Parent.Parent;
            writer.Write(list.IsTable ? "<td" : "<li");
            
            if (!string.IsNullOrEmpty(CssClass))
                writer.Write(" class=\"" + CssClass + "\"");

            // The input's name and id are both UniqueID, so LoadPostData reads its own entry back
            // by that key.
            writer.Write("><input name=\"" + UniqueID + "\" id=\"" + UniqueID + "\" type=\"radio\" text=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\"");

            string value = Value;
            if (!string.IsNullOrEmpty(value))
                writer.Write(" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"");

            if (Checked)
                writer.Write(" checked");

            writer.Write("><label for=\"" + UniqueID + "\">" + HttpUtility.HtmlEncode(Text) + "</label>");

            base.Render(writer);
            writer.Write(list.IsTable ? "</td>" : "</li>");
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            if (postCollection == null)
                return false;

            // Any posted value other than the literal "false", including a missing key, sets the
            // state to checked.
            _checkeds = postCollection[UniqueID] == "false" ? false : true;
            // Returning false means RaisePostDataChangedEvent is never called, so no change event
            // fires.
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        // Properties

        string _cssClass;
        public string CssClass
        {
            get { return _cssClass; }
            set { _cssClass = value; }
        }

        int _field = -1;
        public int Field
        {
            get { return _field; }
            set { _field = value; }
        }

        bool _checkeds;
        string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool Checked
        {
            get { return _checkeds; }
            set { _checkeds = value; }
        }

        string _value;
        public string Value
        {
            get
            {
                // When Field is -1 (the default) the stored value is returned; otherwise it is
                // read from that column of the row's record.
                if (Field > -1)
                {
                    // The row's DataItem must be an object array holding at least Field + 1
                    // entries, and that entry must not be null.
                    object[] fa = (object[])((ListItem)Parent).DataItem;
                    _value = fa[Field].ToString();
                }
                return _value;
            }
        }
    }
}

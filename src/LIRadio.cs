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

            // The radios of one column share the name GroupName across the rows, so only one of
            // them is checked; the id stays UniqueID for the label.
            writer.Write("><input name=\"" + GroupName + "\" id=\"" + UniqueID + "\" type=\"radio\" text=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\"");

            string value = PostValue;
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

            // Checked when the group's posted value is this radio's own.
            _checked = postCollection[GroupName] == PostValue;
            // Returning false means RaisePostDataChangedEvent is never called, so no change event
            // fires.
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            // The group's name is no control's UniqueID, so the page is asked for each radio's
            // post data.
            Page.RegisterRequiresPostBack(this);
        }

        string GroupName
        {
            get { return Parent.Parent.UniqueID + "$" + ID; }
        }

        // Without a value the radio posts its UniqueID, which tells it from the others of its group.
        string PostValue
        {
            get { return string.IsNullOrEmpty(Value) ? UniqueID : Value; }
        }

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

        bool _checked;
        string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; }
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
                    object[] row = (object[])((ListItem)Parent).DataItem;
                    _value = row[Field].ToString();
                }
                return _value;
            }
        }
    }
}

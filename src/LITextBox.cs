/*
 * Renders a labelled text input inside a parent list, either as a table cell or as a list item,
 * depending on the grandparent List's IsTable flag. Value comes from posted or assigned text when
 * there is some. Otherwise it comes from the parent ListItem's DataItem row at index Field, and
 * otherwise it is empty. Rendering needs Parent to be a ListItem and Parent.Parent to be a List,
 * or the casts throw. On postback, LoadPostData reads the form entry under UniqueID, the same name
 * Render writes on the input, so the posted text flows back into Value.
 */
using System.Web.UI;
using System.Web;


namespace CyriRo
{
    public class LITextBox : Control, INamingContainer, IPostBackDataHandler
    {
        #region 字段

        private string _cssClass;

        private string _text;

        /// <summary>
        /// -1 means no data column, so Value falls back to an empty string.
        /// </summary>
        private int _field = -1;

        private string _value;

        private bool _disabled;

        private string _userid;

        #endregion

        #region 属性

        public string UserId
        {
            get { return _userid; }
            set { _userid = value; }
        }
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public string CssClass
        {
            get { return _cssClass; }
            set { _cssClass = value; }
        }
        public int Field
        {
            get { return _field; }
            set { _field = value; }
        }

        public string Value
        {

            get 
            {
                // Empty text counts as unset, so the data row value is shown instead.
                if (string.IsNullOrEmpty(_value))
                {
                    if (Field > -1)
                    {
                        // Requires the parent's DataItem to be an object array; for example, Field
                        // 2 with row {"a","b","c"} yields "c". A null cell throws on ToString.
                        object[] row = (object[])((ListItem)Parent).DataItem;
                        return row[Field].ToString();
                    }
                    else
                        return "";
                }
                else
                    return _value; 

 
            }
            set { _value = value; }
        }

        public bool Disabled
        {
            get { return _disabled; }
            set { _disabled = value; }
        }
        #endregion

        #region private override methods        
        protected override void Render(HtmlTextWriter writer)
        {
            List list = (List)Parent.Parent;

            if (list.IsTable)
            {
                writer.Write("<td");
                if (!string.IsNullOrEmpty(CssClass))
                {
                    writer.Write(" class=\"" + CssClass + "\"");
                }
                writer.Write(">" + Text + "<input name=\"" + UniqueID + "\" type=\"text\" UserID=\"" + UserId +
                    "\"" );
                

                // An empty Value leaves out the value attribute entirely.
                if (!string.IsNullOrEmpty(Value))
                {
                    writer.Write(" value=\"" + HttpUtility.HtmlAttributeEncode(Value) + "\"");
                }
                // Disabled is written as a bare attribute with no value.
                writer.Write(Disabled ? " Disabled" : "");
                writer.Write(">");
            }
            else
            {
                writer.Write("<li");
                if (!string.IsNullOrEmpty(CssClass))
                {
                    writer.Write(" class=\"" + CssClass + "\"");
                }
                writer.Write(">" + Text + "<input name=\"" + UniqueID + "\" type=\"text\" UserID=\"" + UserId +  "\"");


                if (!string.IsNullOrEmpty(Value))
                {
                    writer.Write(" value=\"" + HttpUtility.HtmlAttributeEncode(Value) + "\"");
                }
                writer.Write(Disabled ? " Disabled" : "");
                writer.Write(">");

            }
            // Child controls render after the input, inside the same cell or item.
            base.Render(writer);
            
            if (list.IsTable)
            {
                writer.Write("</td>");
            }
            else
            {
                writer.Write("</li>");
            }
        }
        #endregion

        #region IPostBackDataHandler 成员

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            // A null collection returns true and leaves _value unchanged.
            if (postCollection == null)
            {
                return true;
            }
            else
            {
                // Reads by UniqueID rather than postDataKey. A missing key sets _value to null, so
                // Value falls back to the data row.
                _value = postCollection[UniqueID];
                // Returning false tells the page not to call RaisePostDataChangedEvent, so no
                // change event is raised.
                return false;
            }
        }

        public void RaisePostDataChangedEvent()
        {

        }
        #endregion
    }
}

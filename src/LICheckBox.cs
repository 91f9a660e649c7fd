/*
 * Renders one checkbox as a table cell or list item inside a repeating list, and reads its checked
 * state and value back from the posted form. The grandparent control must be a List, whose IsTable
 * flag picks the tag. When Field is set, the value comes from the parent ListItem's data row
 * rather than from stored or posted data. LoadPostData overwrites both the checked flag and the
 * stored value using the entry posted under UniqueID.
 */
using System.Web.UI;
using System.Collections.Specialized;

namespace CyriRo
{
    /// <summary>
    /// CheckBox控件
    /// </summary>
    public class LICheckBox:Control,INamingContainer,IPostBackDataHandler
    {
        private string _cssClass;
        public string CssClass
        {
            get
            {
                return _cssClass;
            }
            set
            {
                _cssClass = value;
            }
        }

        private string _width;
        public string Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }
        /// <summary>
        /// -1 means no column is bound, so Value returns the stored or posted value.
        /// </summary>
        private int _field = -1;
        public int Field
        {
            get
            {
                return _field;
            }
            set
            {
                _field = value;
            }
        }
        private bool _checked;
        /// <summary>
        /// 选中
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                _checked = value;
            }
        }
        private string _value;
        public string Value
        {
            get
            {
                // The parent's DataItem must be an object array with more than Field entries. For
                // Field 2 the third element's text is returned and also written to _value,
                // replacing any posted value.
                if (Field > -1)
                {
                    object[] row = (object[])((ListItem)Parent).DataItem;
                    _value = row[Field].ToString();
                    return _value;
                }
                else
                    return _value;
            }
        }

        private bool _disabled;

        public bool Disabled
        {
            get
            {
                return _disabled;
            }
            set
            {
                _disabled = value;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Parent.Parent must be a List or this cast throws; the same flag picks matching
            // opening and closing tags.
            List list = (List)Parent.Parent;
            writer.Write(list.IsTable ? "<td" : "<li");
            if (!string.IsNullOrEmpty(Width))
            {
                writer.Write(" width=\"" + Width + "\"");
            }
            if (!string.IsNullOrEmpty(CssClass))
            {
                writer.Write(" class=\"" + CssClass + "\"");
            }
            writer.Write(">");
            // Naming the input UniqueID makes the browser post it under the key LoadPostData
            // reads.
            writer.Write("<input name=\"" + UniqueID + "\" type=\"checkbox\"");
            writer.Write(Disabled ? " Disabled" : "");
            if (!string.IsNullOrEmpty(Value))
            {
                writer.Write(" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Value) + "\"");
            }
            if (Checked)
            {
                writer.Write(" checked");
            }
            writer.Write(">");
            // Child controls are written after the input and before the closing cell or item tag.
            base.Render(writer);
            writer.Write(list.IsTable ? "</td>" : "</li>");
        }

        #region IPostBackDataHandler 成员

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (postCollection == null) return true;
            // Checked becomes true unless the entry posted under UniqueID is exactly the string
            // false.
            _checked = postCollection[UniqueID] != "false";
            _value = postCollection[UniqueID];
            // Returning false means RaisePostDataChangedEvent is never requested when form data is
            // present.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
            
        }

        #endregion
    }
}

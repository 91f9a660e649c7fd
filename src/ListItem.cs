/*
 * Holds one data item and its index as a naming container, and renders its children inside a tr or
 * ul chosen by the parent List's IsTable flag; LIRadio children read DataItem back as an object
 * array.
 */
using System.Web.UI;

namespace CyriRo
{
    public class ListItem : Control, INamingContainer
    {
        int itemIndex;
        object dataItem;
        string Alternat;

        public ListItem(int itemIndex, object dataItem, string alternat)
        {
            this.itemIndex = itemIndex;
            this.dataItem = dataItem;
            this.Alternat = alternat;
        }
        public object DataItem
        {
            get { return dataItem; }
        }
        public int ItemIndex
        {
            get { return itemIndex; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The parent must be a List, or this cast throws.
            List list = (List)Parent;
            writer.Write(list.IsTable ? "<tr" : "<ul");
            string css = "";
            if (!string.IsNullOrEmpty(list.Itemclass))
                css = list.Itemclass;
            // A non-empty alternat overrides Itemclass: Itemclass "row" with alternat "alt" writes
            // class="alt", and both empty writes no class attribute.
            if (!string.IsNullOrEmpty(Alternat))
                css = Alternat;
            if (!string.IsNullOrEmpty(css))
                writer.Write(" class=\"" + css + "\"");
            writer.Write(">");
            base.Render(writer);
            writer.Write(list.IsTable ? "</tr>" : "</ul>");
        }
    }
}

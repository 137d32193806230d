/*
 * Translates the displayed text of a Windows Forms form and its descendants using
 * ResourceHelper.ResourceReader. For most controls and tree nodes, the Tag holds the resource key
 * and the looked-up string replaces Text. For menu items and list view columns, items and
 * subitems, the current text is itself the key. For toolbar buttons, the lookup of the Tag becomes
 * the tooltip. RecursiveControls walks the tree, handles the listed types specially and descends
 * into any other control's children.
 */
using System.Windows.Forms;
using JalvaTec.Core.Globalization;

namespace JalvaTec.Core.Win32
{
    public class GlobalizationForms
    {
        public static void LocalizeResources(Form formLocate)
        {
            ResourceReader resReader = ResourceHelper.ResourceReader;

            // The form's own caption is translated from its Tag before any of its children.
            LocalizeControl(formLocate, resReader);
            RecursiveControls(formLocate.Controls, resReader);

            // Only the items under the Menu property are walked here, recursively through
            // submenus.
            if (formLocate.Menu != null)
            {
                RecursiveMainMenu(formLocate.Menu.MenuItems, resReader);
            }
        }

        /// <summary>
        /// Translates only the children in the collection, not the control that owns it.
        /// </summary>
        public static void LocalizeResources(Control.ControlCollection col)
        {
            ResourceReader resReader = ResourceHelper.ResourceReader;
            RecursiveControls(col, resReader);
        }

        private static void RecursiveControls(Control.ControlCollection controls, ResourceReader resReader)
        {
            for (int i = 0; i < controls.Count; i++)
            {
                //Label, button, radiobutton, checkbox
                Control c = controls[i];

                // Labels, buttons, radio buttons and checkboxes get their Text from their Tag key.
                // Their own children are not visited.
                if (c is Label || c is Button || c is RadioButton || c is CheckBox)
                {
                    LocalizeControl(c, resReader);
                }
                //tabPage
                else if (c is TabControl)
                {
                    // Each tab page's title is translated, then its contents. The TabControl's own
                    // Tag is not used.
                    TabControl tabControl = (TabControl)c;
                    for (int j = 0; j < tabControl.TabPages.Count; j++)
                    {
                        LocalizeControl(tabControl.TabPages[j], resReader);
                        RecursiveControls(tabControl.TabPages[j].Controls, resReader);
                    }
                }
                else if (c is ListView)
                {
                    ListView listView = (ListView)c;

                    string textColumn;
                    for (int j = 0; j < listView.Columns.Count; j++)
                    {
                        textColumn = listView.Columns[j].Text;
                        if (textColumn != null && textColumn.Length > 0)
                        {
                            // A header is replaced by the lookup of its own text, so headers must
                            // hold resource keys. A second pass would look up already translated
                            // text as a key.
                            listView.Columns[j].Text = LocalizeControl(textColumn, resReader);
                        }
                    }

                    for (int j = 0; j < listView.Items.Count; j++)
                    {
                        textColumn = listView.Items[j].Text;
                        if (textColumn != null && textColumn.Length > 0)
                        {
                            listView.Items[j].Text = LocalizeControl(textColumn, resReader);
                        }

                        // SubItems[0] is the item's own Text, translated above.
                        for (int k = 1; k < listView.Items[j].SubItems.Count; k++)
                        {
                            textColumn = listView.Items[j].SubItems[k].Text;
                            if (textColumn != null && textColumn.Length > 0)
                            {
                                listView.Items[j].SubItems[k].Text = LocalizeControl(textColumn, resReader);
                            }
                        }
                    }
                }
                else if (c is ToolBar)
                {
                    ToolBar itemsToolBar = (ToolBar)c;
                    {
                        string tag;
                        for (int j = 0; j < itemsToolBar.Buttons.Count; j++)
                        {
                            // Buttons with no Tag are skipped. Only ToolTipText changes; the
                            // button's text is left as it is.
                            if (itemsToolBar.Buttons[j].Tag == null)
                            {
                                continue;
                            }
                            tag = itemsToolBar.Buttons[j].Tag.ToString();
                            if (tag.Length > 0)
                            {
                                itemsToolBar.Buttons[j].ToolTipText = LocalizeControl(tag, resReader);
                            }
                        }
                    }
                }
                else if (c is TreeView)
                {
                    RecursiveTreeView(((TreeView)c).Nodes, resReader);
                }
                else if (c.Controls != null)
                {
                    // Any other control, such as a panel, is searched for nested children, and its
                    // own Tag is ignored.
                    RecursiveControls(c.Controls, resReader);
                }
            }
        }

        /// <summary>
        /// Translates each node from its Tag and recurses into its child nodes at every depth.
        /// </summary>
        private static void RecursiveTreeView(TreeNodeCollection nodes, ResourceReader resReader)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                LocalizeControl(nodes[i], resReader);
                if (nodes[i].Nodes != null)
                {
                    RecursiveTreeView(nodes[i].Nodes, resReader);
                }
            }
        }

        private static void RecursiveMainMenu(Menu.MenuItemCollection menuItems, ResourceReader resReader)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {
                LocalizeControl(menuItems[i], resReader);
                if (menuItems[i].MenuItems != null)
                {
                    RecursiveMainMenu(menuItems[i].MenuItems, resReader);
                }
            }
        }

        private static void LocalizeControl(Control control, ResourceReader resReader)
        {
            // A null or empty Tag leaves Text unchanged.
            if (control.Tag != null && control.Tag.ToString().Length > 0)
            {
                control.Text = resReader.GetString(control.Tag.ToString());
            }
        }

        private static void LocalizeControl(TreeNode node, ResourceReader resReader)
        {
            if (node.Tag != null && node.Tag.ToString().Length > 0)
            {
                node.Text = resReader.GetString(node.Tag.ToString());
            }
        }

        private static void LocalizeControl(MenuItem menu, ResourceReader resReader)
        {
            // Menu items use their current Text as the key, so running this twice looks up already
            // translated text.
            if (menu.Text != null && menu.Text.Length > 0)
            {
                menu.Text = resReader.GetString(menu.Text);
            }
        }

        /// <summary>
        /// Serves texts that have no owning object here. Unlike the other overloads it does not
        /// skip empty input, so callers check for that first.
        /// </summary>
        private static string LocalizeControl(string resourceString, ResourceReader resReader)
        {
            return resReader.GetString(resourceString);
        }
    }
}

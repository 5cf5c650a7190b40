/*
 * Helpers for the statistics GUI that convert lists to strings, move tags between a tree view and
 * dash-joined tag paths, keep check marks consistent between nodes and their parents, and fetch
 * tags through DataAccessFactory. FillingTreeViewInFileMode builds the tree under one root node
 * from paths such as "A-B-C". GetTags reads the checked leaves of that tree back into the same
 * form. Data access failures are wrapped in exceptions that carry localised messages.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PeopleCounterFunctions;


namespace StatisticsGraphics
{
    class ConverterToStringArray<T>
    {
        /// <summary>
        /// Calls ToString on each element, so a null element throws, and an empty list gives an
        /// empty array.
        /// </summary>
        public static string[] Convert(List<T> _list)
        {
            string[] forReturn = null;
            forReturn = new string[_list.Count];
            for (int i = 0; i < _list.Count; i++)
            {
                forReturn[i] = _list[i].ToString();
            }
            return forReturn;
        }

        public static string[] Convert(T[] _array)
        {
            string[] forReturn = null;
            forReturn = new string[_array.Length];
            for (int i = 0; i < _array.Length; i++)
            {
                forReturn[i] = _array[i].ToString();
            }

            return forReturn;
        }
    }

    public class GuiHelper
    {
        
        /// <summary>
        /// Отображает, следует ли считать информацию суммарной или в отдельности
        /// </summary>
        public static bool IsSeparatelyOrSum(bool IsSeparately, bool isSum)
        {
            bool forReturn;

            // Returns false only when isSum is set and IsSeparately is not; the other three
            // combinations return true.
            if (isSum && !IsSeparately)
                forReturn = false;

            else forReturn = true;

            return forReturn;
        }

        /// <summary>
        /// Забирает значения пометок из treeView
        /// </summary>
        public static List<string> GetTags(TreeView tv)
        {
            // Starts below the root node, so the root itself never becomes a tag.
            TreeNodeCollection tnc = tv.Nodes[0].Nodes;
            List<string> leafs = new List<string>();
            for (int i = 0; i < tnc.Count; i++)
            {
                FillTags(tnc[i], leafs, tnc[i].Text);
            }

            return leafs;
        }

        private static void FillTags(TreeNode tn, List<string> leafs, string prefix)
        {
            //если есть вложенные - то для каждого вложенного - FillTags
            //если нет вложенных - и стоит галочка - то leafs.Add(prefix);
            if ((tn.Nodes == null) || (tn.Nodes.Count == 0) )
            {
                if (tn.Checked) leafs.Add(prefix);
            }
            else
            {
                for (int i = 0; i < tn.Nodes.Count; i++)
                {
                    // Joins the node texts with '-', so a checked leaf C under A and B yields
                    // "A-B-C", the same format FillingTreeViewInFileMode splits.
                    FillTags(tn.Nodes[i], leafs, prefix + "-" + tn.Nodes[i].Text);
                }
            }

        }

        /// <summary>
        /// Заполняет tree view по дереву тегов из памяти
        /// </summary>
        public static void FillingTreeViewInFileMode(TreeView tv, List<string> allTags, List<string> selectedTags)
        {
            TreeNode parentNode = null;

            // Does nothing when the tree already has nodes, so the tree is filled only once.
            if (tv.Nodes.Count == 0)
            {

            }
            else return;


            TreeNodeCollection treeNodes;
            parentNode = tv.Nodes.Add(MyResources.GetString("AllText"));

            for (int i = 0; i < allTags.Count; i++)
            {
                string partOfPath = allTags[i];

                string[] words = partOfPath.Split('-');
                treeNodes = parentNode.Nodes;
                // Walks down the existing nodes along the path. At the first word that has no
                // matching child, it adds that word and all remaining words as a chain, checks the
                // deepest node if the full path is selected, and stops.
                for (int j = 0; j < words.Length; j++)
                {
                    int k;
                    for (k = 0; k < treeNodes.Count; k++)
                    {
                        if (treeNodes[k].Text == words[j])
                        {
                            break;
                        }
                    }
                    // Example: when "A-B" is already in the tree, "A-C" matches A, finds no C and
                    // adds C under A. A path that fully matches existing nodes adds nothing, so
                    // its check state is not set.
                    if (k < treeNodes.Count)
                    {
                        treeNodes = treeNodes[k].Nodes;
                    }
                    else
                    {
                        TreeNode tn = treeNodes.Add(words[j]);
                        for (int z = j + 1; z < words.Length; z++)
                        {
                            tn = tn.Nodes.Add(words[z]);
                        }
                        if (selectedTags.Contains(partOfPath))
                            tn.Checked = true;
                        else tn.Checked = false;
                        break;
                    }
                }
            }

            tv.ExpandAll();

            // Only the root's check box is set here.
            if (selectedTags.Count == 0)
            {
                parentNode.Checked = true;
            }

            tv.Nodes[0].EnsureVisible();   
        }

        /// <summary>
        /// Pushes the node's check state down to all its descendants, then marks each ancestor as
        /// checked only when all of that ancestor's children are checked.
        /// </summary>
        public static void SelectAllNecessaryNodes(TreeNode treeNode)
        {
            SelectAllSubnodes(treeNode);
            SelectParentNode(treeNode);
        }

        /// <summary>
        /// Выделяет все вложенные ноды для treeNode
        /// </summary>
        private static void SelectAllSubnodes(TreeNode treeNode)
        {
            for (int i = 0; i < treeNode.Nodes.Count; i++)
            {
                treeNode.Nodes[i].Checked = treeNode.Checked;
                SelectAllSubnodes(treeNode.Nodes[i]);
            }
        }

        /// <summary>
        /// Выделяет необходимые родительские ноды для treeNode
        /// </summary>
        private static void SelectParentNode(TreeNode treeNode)
        {
            TreeNode parentNode = treeNode.Parent;
            if (parentNode == null)
                return;

            bool Check = true;

            // One unchecked child unchecks the parent, and through the recursion it also unchecks
            // every ancestor above that parent.
            for (int i = 0; i < parentNode.Nodes.Count; i++)
            {
                if (!parentNode.Nodes[i].Checked)
                {
                    Check = false;
                    break;
                }
            }

            parentNode.Checked = Check;

            SelectParentNode(parentNode);
        }




        public static bool AreTagsOK(List<string> _tags)
        {
            // An empty list shows a message box and returns false; nothing is thrown.
            if (_tags.Count < 1)
            {
                MessageBox.Show(MyResources.GetString("NoObjectsSelected"));
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Only makes DataAccessFactory create its shared access object. Configuration errors
        /// become an ApplicationException and any other failure becomes a plain Exception, and both
        /// keep the original as the inner exception.
        /// </summary>
        public static void EstablishConnectionToDataAccess()
        {
            try
            {
                DataAccessFactory.Create();
            }
            catch (System.Configuration.ConfigurationErrorsException ex)
            {
                throw new ApplicationException(ResourcesDepository.GetString("UnableToEstablishDBConnection"), ex);
            }
            catch (Exception ex)
            {
                throw new Exception(ResourcesDepository.GetString("Error"),ex);
            }
        }

        
        public static List<string> GetAllTags()
        {
            List<string> forReturn = null;
            Exception exceptionOccured = null;

            try
            {
                forReturn = DataAccessFactory.Create().GetAllTags();
            }
            catch (Exception ex)
            {
                exceptionOccured = ex;
                throw new ApplicationException(ResourcesDepository.GetString("DataLoadingError"), exceptionOccured);
            }

            // An empty tag list is treated as an error instead of being returned.
            if (forReturn.Count == 0)
            {
                throw new ApplicationException(ResourcesDepository.GetString("NoDataAvailable"));
            }

            return forReturn;
        }


    }
}

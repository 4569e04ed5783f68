using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Formula
{
   /// <summary>
   /// Static helpers that build the level, formula, base and can trees and write node colours back
   /// to the formulas.
   /// </summary>
   public class ManageTreeViewForm
   {
      /// <summary>
      /// Set Treeview Data. Invoked on a treeNode
      /// </summary>
      /// <param name="pTreeNode">TreeNode</param>
      public static void SetTreeView(TreeNode pTreeNode)
      {
         SetTreeView(pTreeNode, false);
      }

      /// <summary>
      /// Set Treeview Data. 
      /// </summary>
      /// <param name="pTreeNode">TreeNode</param>
      public static void SetTreeView(TreeNode pTreeNode, bool pSetFormulaColor)
      {
         // Each level of the recursion has its own catch. An error in one subtree is shown in a
         // message box, and the sibling nodes are still processed.
         try
         {
            if (pTreeNode.Nodes.Count > 0)
            {
               // Nodes with children only get state image 0. Colours are written back from leaf
               // nodes only.
               pTreeNode.StateImageIndex = 0;
            }
            else
            {
               // Each leaf walks the whole loaded hierarchy from the first levels of the selected
               // structure and compares every formula against this node.
               if (pSetFormulaColor)
                  SetFormulaColorLevels(pTreeNode, globalVariables.GselectedDbStructure.firstLevels);
            }

            for (int i = 0; i < pTreeNode.Nodes.Count; i++)
            {
               SetTreeView(pTreeNode.Nodes[i], pSetFormulaColor);
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message);
         }
      }

      /// <summary>
      /// Save the TreeView data
      /// </summary>
      /// <param name="pTreeView">TreeView</param>
      public static void SaveTreeView(TreeView pTreeView)
      {
         try
         {
            Cursor.Current = Cursors.WaitCursor;
            for (int i = 0; i < pTreeView.Nodes.Count; i++)
            {
               SetTreeView(pTreeView.Nodes[i], true);
            }
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message);
         }
         // Placed after the catch so the wait cursor is reset even when an error was reported.
         Cursor.Current = Cursors.Default;
      }

      #region FormulaColor

      /// <summary>
      /// Initialize the TreeView of the FormulaColor form checking the
      /// first member checked on the search form
      /// </summary>
      /// <param name="pLevColl">The LevelCollection that contains the first levels
      /// of the selected DB Structure of the IN system </param>
      /// <param name="pFlags">List of flags filled with true and false</param>
      /// <param name="pLap">should be 0</param>
      /// <param name="pTreeNode">The node of the real TreeView</param>
      /// <param name="pKey1">Information of the first key</param>
      /// <param name="pKey2">Information of the second key</param>
      /// <param name="pKey3">Information of the third key</param>
      /// <returns>The filled treeView</returns>
      public static TreeNode ManageFormulaColor(LevelsCollection pLevColl, List<bool> pFlags, int pLap, TreeNode pTreeNode,
         bool pKey1, bool pKey2, bool pKey3)
      {
         try
         {
            for (int i = 0; i < pLevColl.Count; i++)
            {
               if (pLevColl[i] is LastLevel)
               {
                  LastLevel plLev = (LastLevel)pLevColl[i];

                  if (pFlags[pLap])
                  {
                     pTreeNode.Nodes.Add(pLevColl[i].code);
                     pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].ForeColor = Color.DodgerBlue;
                     ManageLastFormulaColor(plLev, pFlags, pTreeNode.Nodes[pTreeNode.Nodes.Count - 1],
                        pKey1, pKey2, pKey3);
                  }
                  else
                     ManageLastFormulaColor(plLev, pFlags, pTreeNode, pKey1, pKey2, pKey3);
               }
               else
               {
                  IntermediateLevel plLev = (IntermediateLevel)pLevColl[i];

                  // Next levels are loaded lazily, only when the collection is empty.
                  if (plLev.nextLevels.Count == 0)
                  {
                     plLev.nextLevels.load();
                  }

                  if (pFlags[pLap])
                  {
                     pTreeNode.Nodes.Add(pLevColl[i].code);
                     pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].ForeColor = Color.DodgerBlue;

                     pLap++;
                     ManageFormulaColor(plLev.nextLevels, pFlags, pLap, pTreeNode.Nodes[pTreeNode.Nodes.Count - 1], pKey1, pKey2, pKey3);
                  }
                  else
                  {
                     pLap++;
                     ManageFormulaColor(plLev.nextLevels, pFlags, pLap, pTreeNode, pKey1, pKey2, pKey3);
                  }

                  // pLap is restored after the recursive call, for the next sibling.
                  pLap--;
               }
            }

            return pTreeNode;
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Add the information to the TreeView of LastLevel object
      /// </summary>
      /// <param name="plLev">LastLevel object to test</param>
      /// <param name="pFlags">List of flags filled with true and false</param>
      /// <param name="pTreeNode">The node of the TreeView to manage</param>
      /// <param name="pKey1">Information of the first key</param>
      /// <param name="pKey2">Information of the second key</param>
      /// <param name="pKey3">Information of the third key</param>
      /// <returns></returns>
      public static TreeNode ManageLastFormulaColor(LastLevel plLev, List<bool> pFlags, TreeNode pTreeNode,
         bool pKey1, bool pKey2, bool pKey3)
      {
         return ManageLastFormulaColor(plLev, pFlags, pTreeNode, pKey1, pKey2, pKey3, false);
      }

      /// <summary>
      /// Add the information to the TreeView of LastLevel object
      /// </summary>
      /// <param name="plLev">LastLevel object to test</param>
      /// <param name="pFlags">List of flags filled with true and false</param>
      /// <param name="pTreeNode">The node of the TreeView to manage</param>
      /// <param name="pKey1">Information of the first key</param>
      /// <param name="pKey2">Information of the second key</param>
      /// <param name="pKey3">Information of the third key</param>
      /// <param name="pAddFormula">bool fot internal use, it should be false</param>
      /// <returns></returns>
      public static TreeNode ManageLastFormulaColor(LastLevel plLev, List<bool> pFlags, TreeNode pTreeNode,
         bool pKey1, bool pKey2, bool pKey3, bool pAddFormula)
      {
         try
         {
            TreeNode resultNode = null;
            int size = 25;

            // Formulas are loaded lazily, only when the collection is empty.
            if (plLev.formulas.Count == 0)
            {
               plLev.formulas.loadFormulas();
            }

            for (int j = 0; j < plLev.formulas.Count; j++)
            {
               Formula fo = plLev.formulas[j];
               string stFormula;
               Color col;

               // Formulas go straight under pTreeNode when the first flag is set, when all flags
               // are equal, or in the internal recursive call.
               if (pFlags[0] || AllEqualFlags(pFlags) || pAddFormula)
               {
                  stFormula = "";

                  if (pKey1)
                     stFormula = stFormula + fo.key1;
                  if (pKey2 && fo.key2 != "")
                  {
                     stFormula = stFormula + "-" + fo.key2;
                  }
                  if (pKey3 && fo.key3 != "")
                  {
                     stFormula = stFormula + "-" + fo.key3;
                  }

                  // ExistTree compares trimmed text, so the padding does not hide duplicates. A
                  // label already present under the node, or an empty label, adds nothing.
                  if (!ExistTree(pTreeNode, stFormula) && stFormula.Length > 0)
                  {
                     if (stFormula.Length < size)
                     {
                        for (; stFormula.Length != size; stFormula = stFormula + ' ') ;
                     }
                     else
                        size = stFormula.Length;

                     if (stFormula != "")
                     {
                        pTreeNode.Nodes.Add(stFormula);
                        col = Utilities.GetColorFromLong(fo.color);

                        pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].BackColor = col;
                        // The text colour is the RGB inverse of the back colour, for contrast. For
                        // example, a back colour of (255, 200, 0) gives a text colour of (0, 55,
                        // 255).
                        pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].ForeColor = Color.FromArgb(255 - col.R, 255 - col.G, 255 - col.B);
                     }
                  }
               }
               else
               {
                  // Looks for this level's node anywhere below the parent of pTreeNode, falling
                  // back to pTreeNode itself. pTreeNode.Parent must not be null. The recursive
                  // call handles every formula of the level, so this branch repeats it for each
                  // formula, and ExistTree keeps duplicates out.
                  resultNode = GetRightTree(pTreeNode.Parent, plLev.code);
                  if (resultNode != null)
                  {
                     ManageLastFormulaColor(plLev, pFlags, resultNode, pKey1, pKey2, pKey3, true);
                  }
                  else
                  {
                     ManageLastFormulaColor(plLev, pFlags, pTreeNode, pKey1, pKey2, pKey3, true);
                  }
               }

               //Salvataggio dati di testp per ricerca grafica
               string stPath = "";
               // tmpTag must equal the trimmed FullPath of the formula's node for
               // SetFormulaColorLast to match it. Padding is only at the end of the label, so Trim
               // removes it. A node named "MAIN" is treated as the root and left out of the path.
               fo.tmpTag = "";
               EditTreePath(pFlags, pFlags.Count - 1, pTreeNode, ref stPath);
               if (stPath != "")
               {
                  fo.tmpTag = stPath + "\\";
               }
               if (pTreeNode.Text != "" && pTreeNode.Text != "MAIN")
               {
                  fo.tmpTag = fo.tmpTag + pTreeNode.Text + "\\";
               }

               // Unlike the label, key1 is only appended here when it is non-empty.
               if (pKey1 && fo.key1 != "")
               {
                  fo.tmpTag = fo.tmpTag + fo.key1;
               }
               if (pKey2 && fo.key2 != "")
               {
                  fo.tmpTag = fo.tmpTag + "-" + fo.key2;
               }
               if (pKey3 && fo.key3 != "")
               {
                  fo.tmpTag = fo.tmpTag + "-" + fo.key3;
               }
            }

            if (pTreeNode != null)
               return pTreeNode;
            else
               return resultNode;
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Testing the information to the TreeView of IntermediateLevel object
      /// </summary>
      /// <param name="pNode">TreeView to test</param>
      /// <param name="pLevColl">LevelsCollection with levels to test</param>
      public static void SetFormulaColorLevels(TreeNode pNode, LevelsCollection pLevColl)
      {
         try
         {
            for (int i = 0; i < pLevColl.Count; i++)
            {
               if (pLevColl[i] is IntermediateLevel)
               {
                  IntermediateLevel plLev = (IntermediateLevel)pLevColl[i];

                  SetFormulaColorLevels(pNode, plLev.nextLevels);
               }
               else
               {
                  LastLevel plLev = (LastLevel)pLevColl[i];

                  SetFormulaColorLast(pNode, plLev);

                  // A level's formulas are saved only if at least one colour was taken from the
                  // tree.
                  if (plLev.modified)
                  {
                     plLev.formulas.saveAll();
                  }
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Testing the information to the TreeView of LastLevel object
      /// </summary>
      /// <param name="pNode">The TreeNode with possible changes</param>
      /// <param name="plLev">The LastLevel object to test</param>
      public static void SetFormulaColorLast(TreeNode pNode, LastLevel plLev)
      {
         try
         {

            for (int i = 0; i < plLev.formulas.Count; i++)
            {
               Formula fo = plLev.formulas[i];

               // FullPath uses the tree's path separator. It must be the same backslash that
               // tmpTag is built with, or no formula matches.
               if (pNode.FullPath.Trim() == fo.tmpTag)
               {
                  // Back colours that convert to -1 or 16777215 never overwrite the stored formula
                  // colour.
                  if (Utilities.GetLongFromColor(pNode.BackColor) != -1 &&
                      Utilities.GetLongFromColor(pNode.BackColor) != 16777215)
                  {
                     plLev.modified = true;

                     fo.color = Utilities.GetLongFromColor(pNode.BackColor);
                  }
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Edit the tree path for the formulas table.
      /// </summary>
      /// <param name="pFlags">List of flags filled with true and false</param>
      /// <param name="pLap">should be pFlags.Count - 1</param>
      /// <param name="pTreeNode">The TreeNode to add</param>
      /// <param name="pResult">get the formula path</param>
      public static void EditTreePath(List<bool> pFlags, int pLap, TreeNode pTreeNode, ref string pResult)
      {
         // The tree holds only the shown levels, so every parent up to MAIN is on the path.
         if (pTreeNode.Text != "MAIN" && pTreeNode.Parent.Text != "MAIN")
         {

            pResult = pTreeNode.Parent.Text + (pResult != "" ? "\\" + pResult : "");
            pLap--;
            EditTreePath(pFlags, pLap, pTreeNode.Parent, ref pResult);
         }
      }

      /// <summary>
      /// test if the node exists in Nodes of a given treeNode 
      /// </summary>
      /// <param name="pNode">Node where you want to test</param>
      /// <param name="pTreeItem">Node to test</param>
      /// <returns>false if do not exist, true otherwise</returns>
      public static bool ExistTree(TreeNode pNode, string pTreeItem)
      {
         try
         {
            for (int i = 0; i < pNode.Nodes.Count; i++)
            {
               // Both sides are trimmed, so a padded label matches the unpadded text.
               if (pNode.Nodes[i].Text.Trim() == pTreeItem.Trim())
               {
                  return true;
               }
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
         return false;
      }

      /// <summary>
      /// Get the TreeNode from the node.
      /// </summary>
      /// <param name="pNode">Node where you want to get</param>
      /// <param name="pTreeItem">TreeNode to get</param>
      /// <returns>return the TreeNode object, null otherwise</returns>
      public static TreeNode GetRightTree(TreeNode pNode, string pTreeItem)
      {
         // Depth-first, pre-order search. The first node whose trimmed text matches is returned.
         // pNode must not be null.
         try
         {
            for (int i = 0; i < pNode.Nodes.Count; i++)
            {
               if (pNode.Nodes[i].Text.Trim() == pTreeItem.Trim())
               {
                  return pNode.Nodes[i];
               }

               TreeNode plTree = GetRightTree(pNode.Nodes[i], pTreeItem.Trim());
               if (plTree != null)
                  return plTree;
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
         return null;
      }

      /// <summary>
      /// test if all levels are selectes or nos (all true or all false)
      /// </summary>
      /// <param name="pFlags">List of flags filled with true and false</param>
      /// <returns></returns>
      public static bool AllEqualFlags(List<bool> pFlags)
      {
         // pFlags must not be empty. A list with one entry returns true.
         bool value = pFlags[0];

         for (int i = 1; i < pFlags.Count; i++)
         {
            if (pFlags[i] != value)
            {
               return false;
            }
         }

         return true;
      }

      #endregion

      #region Inquiry

      /// <summary>
      /// Initialize the TreeView with the first member levels and the associated bases and cans masterdata
      /// </summary>
      /// <param name="pTreeView">TreeView to manage</param>
      /// <param name="pLevColl">LevelsCollection with first levels to manage</param>
      /// <param name="pFlagsSF">List of flags filled with true and false checked on the search form</param>
      /// <param name="pFlagsShow">List of flags filled with true and false checked on the show levels form</param>
      /// <param name="pLap">should be 0</param>
      /// <param name="pTreeNode">TreeNode of the TreeView to manage</param>
      /// <returns></returns>
      public static TreeNode ManageCansAss(TreeView pTreeView, LevelsCollection pLevColl, List<bool> pFlagsSF, List<bool> pFlagsShow, int pLap, TreeNode pTreeNode)
      {
         try
         {
            for (int i = 0; i < pLevColl.Count; i++)
            {
               if (pLevColl[i] is LastLevel)
               {
                  LastLevel plLev = (LastLevel)pLevColl[i];

                  if (pFlagsSF[pLap])
                  {
                     if (pTreeView != null)
                     {
                        pTreeView.Nodes.Add(pLevColl[i].code);
                        // The first top-level node added becomes pTreeNode when none was given.
                        if (pTreeNode == null)
                           pTreeNode = pTreeView.Nodes[pTreeView.Nodes.Count - 1];

                        try
                        {
                           if (pTreeNode.Nodes.Count != 0)
                           {
                              pTreeView.Nodes[pTreeView.Nodes.Count - 1].StateImageIndex = 0;
                              pTreeView.Nodes[pTreeView.Nodes.Count - 1].ForeColor = System.Drawing.Color.DodgerBlue;
                           }
                           else
                           {
                              pTreeView.Nodes[pTreeView.Nodes.Count - 1].StateImageIndex = 0;
                              pTreeView.Nodes[pTreeView.Nodes.Count - 1].ForeColor = System.Drawing.Color.DodgerBlue;
                           }
                        }
                        catch { }
                     }
                     else
                     {
                        pTreeNode.Nodes.Add(pLevColl[i].code);
                        pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].StateImageIndex = 0;
                        pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].ForeColor = System.Drawing.Color.DodgerBlue;
                     }

                     // pFlagsShow, indexed by the same depth, decides whether the level also lists
                     // the bases and their cans.
                     if (pFlagsShow[pLap])
                     {
                        // Bases go under the level's node: the last child of pTreeNode, or the last
                        // top-level node when the level is added at the top.
                        if (pTreeView == null)
                           AddNodeBases(pTreeNode.Nodes[pTreeNode.Nodes.Count - 1], pLevColl[i]);
                        else
                           AddNodeBases(pTreeView.Nodes[pTreeView.Nodes.Count - 1], pLevColl[i]);
                     }
                  }
               }
               else
               {
                  IntermediateLevel plLev = (IntermediateLevel)pLevColl[i];

                  if (plLev.nextLevels.Count == 0)
                  {
                     plLev.nextLevels.load();
                  }

                  if (pFlagsSF[pLap])
                  {
                     if (pTreeView != null)
                     {
                        pTreeView.Nodes.Add(pLevColl[i].code);
                        pTreeView.Nodes[pTreeView.Nodes.Count - 1].StateImageIndex = 0;
                        pTreeView.Nodes[pTreeView.Nodes.Count - 1].ForeColor = System.Drawing.Color.DodgerBlue;

                        if (pFlagsShow[pLap])
                           AddNodeBases(pTreeView.Nodes[pTreeView.Nodes.Count - 1], pLevColl[i]);
                     }
                     else
                     {
                        pTreeNode.Nodes.Add(pLevColl[i].code);
                        pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].StateImageIndex = 0;
                        pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].ForeColor = System.Drawing.Color.DodgerBlue;

                        if (pFlagsShow[pLap])
                           AddNodeBases(pTreeNode.Nodes[pTreeNode.Nodes.Count - 1], pLevColl[i]);
                     }

                     pLap++;
                     if (pTreeView != null)
                        ManageCansAss(null, plLev.nextLevels, pFlagsSF, pFlagsShow, pLap, pTreeView.Nodes[pTreeView.Nodes.Count - 1]);
                     else
                        ManageCansAss(null, plLev.nextLevels, pFlagsSF, pFlagsShow, pLap, pTreeNode.Nodes[pTreeNode.Nodes.Count - 1]);
                  }
                  else
                  {
                     pLap++;
                     if (pTreeView != null)
                        ManageCansAss(pTreeView, plLev.nextLevels, pFlagsSF, pFlagsShow, pLap, pTreeNode);
                     else
                        ManageCansAss(null, plLev.nextLevels, pFlagsSF, pFlagsShow, pLap, pTreeNode);

                  }

                  pLap--;
               }
            }

            return pTreeNode;
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Add the information to the TreeView of Cans object
      /// </summary>
      /// <param name="pTreeNode">TreeNode of the TreeView to manage</param>
      /// <param name="pBaseID">The ID of the selected Base</param>
      /// <param name="pLev">The LastLevel to manage</param>
      public static void AddNodeCans(TreeNode pTreeNode, long pBaseID, AbstractLevel pLev)
      {
         try
         {
            // Assignments and cans are loaded only when their lists are empty, so an empty list is
            // reloaded on every call.
            if (pLev.cansAss.Count == 0)
            {
               pLev.cansAss.loadCansAss();
            }

            if (globalVariables.GselectedDbStructure.cans.Count == 0)
            {
               globalVariables.GselectedDbStructure.cans.loadCans();
            }

            for (int i = 0; i < globalVariables.GselectedDbStructure.cans.Count; i++)
            {
               pTreeNode.Nodes.Add(globalVariables.GselectedDbStructure.cans[i].code);

               for (int j = 0; j < pLev.cansAss.Count; j++)
               {
                  if (pLev.cansAss[j].baseID == pBaseID &&
                      pLev.cansAss[j].canID == globalVariables.GselectedDbStructure.cans[i].ID)
                  {
                     pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].StateImageIndex = 2;
                     pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].Tag = pLev.cansAss[j];
                     break;
                  }
               }

               if(pLev.cansAss.search(globalVariables.GselectedDbStructure.cans[i].ID, pBaseID) < 0)
               {
                  CansAss plCansAss = new CansAss(globalVariables.GselectedDbStructure.cans[i].ID, pBaseID);

                  if(pLev is IntermediateLevel)
                     plCansAss.path = pLev.path + "\\Key.mdb";
                  else
                     plCansAss.path = pLev.path + "\\Formulas.mdb";

                  pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].Tag = plCansAss;
               }
               
               // A new TreeNode's StateImageIndex is -1 by default, so every node not set to 2
               // above ends up with state image 1.
               if (pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].StateImageIndex == -1)
                  pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].StateImageIndex = 1;
            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }

      /// <summary>
      /// Add the information to the TreeView of Bases object
      /// </summary>
      /// <param name="pTreeNode">TreeNode of the TreeView to manage</param>
      /// <param name="pLev">The LastLevel to manage</param>
      public static void AddNodeBases(TreeNode pTreeNode, AbstractLevel pLev)
      {
         try
         {
            if (globalVariables.GselectedDbStructure.bases.Count == 0)
            {
               globalVariables.GselectedDbStructure.bases.loadBases();
            }
            
            for (int i = 0; i < globalVariables.GselectedDbStructure.bases.Count; i++)
            {
               pTreeNode.Nodes.Add(globalVariables.GselectedDbStructure.bases[i].code);
               pTreeNode.Nodes[pTreeNode.Nodes.Count - 1].StateImageIndex = 3;

               AddNodeCans(pTreeNode.Nodes[pTreeNode.Nodes.Count - 1], globalVariables.GselectedDbStructure.bases[i].ID, pLev);

            }
         }
         catch (Exception ex)
         {
            throw ex;
         }
      }
      #endregion
   }
}

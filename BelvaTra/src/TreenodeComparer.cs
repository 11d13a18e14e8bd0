/*
 * Orders RadTreeNode objects by their Index, which is their position among their siblings, for use
 * as a non-generic IComparer.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using Telerik.WinControls.Data;
using System.Windows.Forms;

namespace BelvaTra
{
    class TreenodeComparer : IComparer
    {     
        public int Compare(Object x, Object y)
        {
            RadTreeNode trX = x as RadTreeNode;
            RadTreeNode trY = y as RadTreeNode;

            return trX.Index.CompareTo(trY.Index);
        }
    }
}

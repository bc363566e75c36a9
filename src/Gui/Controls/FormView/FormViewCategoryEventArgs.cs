/*
 * Event data carrying a form view category name; the parameterless constructor leaves the name
 * null.
 */
using System;

namespace Cytera.Mesa.Gui.Controls.FormView {
  public class FormViewCategoryEventArgs : EventArgs {
    private String _CategoryName;

    public FormViewCategoryEventArgs() {
    }

    public FormViewCategoryEventArgs(String categoryName) {
      _CategoryName = categoryName;
    }

    public String CategoryName {
      get { return _CategoryName; }
    }
  }
} 

/*
 * Pairs a screen rectangle with an action, optional tooltip text, a single parameter and an array
 * of parameters. The constructor sets every value once, and the properties only read them back.
 */
using System;
using System.Drawing;

namespace GalnoVik
{
  public class GalnoVikActionRectangle
  {
    protected Rectangle myRectangle;
    protected GalnoVikAction myAction;
    protected string myToolTipText = null;
    protected object myParameter;
    protected object[] myArrayParameter;

    public   Rectangle Rectangle
    {
      get { return myRectangle; }
    }

    public   GalnoVikAction Action
    {
      get { return myAction; }
    }

    public string ToolTipText
    {
      get { return myToolTipText; }
    }

    public object Parameter
    {
      get { return myParameter; }
    }

    public object[] ArrayParameter
    {
      get { return myArrayParameter; }
    }

    public GalnoVikActionRectangle(
      Rectangle rectangle, 
      GalnoVikAction action, 
      string toolTipText,
      object parameter,
      params object[] arrayParameter
      )
    {
      myRectangle = rectangle;
      myAction = action;
      myToolTipText = toolTipText;
      myParameter = parameter;
      // With params, a caller who leaves off the trailing arguments gets an empty array here. An
      // explicit null passed as the only trailing argument is stored as null.
      myArrayParameter = arrayParameter;
    }
  }
}

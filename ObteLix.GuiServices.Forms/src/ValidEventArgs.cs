/*
 * Mutable result that validation handlers change; it starts valid with an empty message.
 */
using System;

namespace ObteLix.GuiServices.Forms
{
  public class ValidEventArgs : System.EventArgs
  {
    public bool Valid = true;
    public string Message = "";
    
    public ValidEventArgs()
    {
      Valid = true;
      Message = "";
    }
  }
}

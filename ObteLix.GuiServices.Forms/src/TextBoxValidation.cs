/*
 * Text box that answers IsValid by raising Validate, so handlers can mark a fresh result invalid.
 */
using System.Windows.Forms;

namespace ObteLix.GuiServices.Forms
{
  public class TextBoxValidation : System.Windows.Forms.TextBox, IValidator
  {
    public delegate void OnValidateEventHandler(object sender, ValidEventArgs ve);
    
    public event OnValidateEventHandler Validate;
      
    public TextBoxValidation()
    {
    }
    
    public ValidEventArgs IsValid()
    {
      ValidEventArgs ve = new ValidEventArgs();
      
      // With no handlers attached, the result stays valid with an empty message.
      if(this.Validate != null) 
         this.Validate(this, ve);
         
      return ve;
    }
  }
}

/*
 * Declares one check that returns a validity-and-message result.
 */
namespace ObteLix.GuiServices.Forms
{
  public interface IValidator
  {
     ValidEventArgs IsValid();
  }
}

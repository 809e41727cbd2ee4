/*
 * One shared Windows Forms timer; the private constructor makes Instance the only instance.
 */
using System.Windows.Forms;
namespace SydaRo
{
	internal class ICTimer: Timer
	{
		private ICTimer(){}
		public static readonly ICTimer Instance = new ICTimer();
	}
}

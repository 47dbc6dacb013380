/*
 * Image index converter whose standard values list leaves out the None entry.
 */
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	internal sealed class NoneExcludedImageIndexConverter : ImageIndexConverter 
	{
		protected override bool IncludeNoneAsStandardValue
		{
			get
			{
				return false;
			}            
		}
	}
}

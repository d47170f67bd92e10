/*
 * Contract the combo boxes cast items to: a read-only Value plus ToString.
 */
using System.Windows.Forms;

namespace TORRITIX.Controls
{
	public interface iViewItem
	{
		object Value
		{
			get ;
		}
		string ToString();
	}
}

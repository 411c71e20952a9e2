/*
 * A base cell component whose reuse identifier defaults to the runtime subclass name.
 */
using UnityEngine;

namespace Prinovio
{
	public class TableViewCell : MonoBehaviour
	{
		public virtual string reuseIdentifier {
			get {
				return this.GetType().Name;
			}
		}
	}
}

/*
 * Exit ends the running application through Unity's Application.Quit.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class Util
	{
		public static void Exit()
		{
			Application.Quit();
		}
	}
}

/*
 * Carries one serialized flag on a component that Unity also runs in edit mode.
 */
using UnityEngine;

[ExecuteAlways]
public class ActiveInGame : MonoBehaviour
{
	public bool activeInGame;
}

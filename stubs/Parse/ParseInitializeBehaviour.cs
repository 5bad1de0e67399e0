// Stand-in for the Parse SDK's Unity part (Parse.Unity): the component that sets Parse up; with no server there is nothing to set up.
using UnityEngine;

namespace Parse.Unity
{
	public class ParseInitializeBehaviour : MonoBehaviour
	{
	}
}

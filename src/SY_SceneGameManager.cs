/*
 * Declares an empty MonoBehaviour with no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SY_SceneGameManager : MonoBehaviour {

}

using UnityEngine;

public class UiSpecialContainer : MonoBehaviour
{
}

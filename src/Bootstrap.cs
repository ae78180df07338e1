/*
 * Loads the Menu scene once the authenticator reports that login is complete.
 */
using UnityEngine;
using BitStrap;
using UnityEngine.SceneManagement;

public class Bootstrap : MonoBehaviour
{
    void Start () {
        BraincloudAuthenticator.Instance.onLoginComplete.Register(delegate() {
            SceneManager.LoadScene("Menu");
        });
    }
}

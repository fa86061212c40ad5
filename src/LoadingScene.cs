using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The cast ties SceneIndex values to build-index order; gameplay must stay at build index
        // 1.
        SceneManager.LoadSceneAsync((int)SceneIndex.gameplay);
    }
}
public enum SceneIndex
{
    common = 0,
    gameplay = 1,
}
public enum SceneGroups
{
    mainMenu = 0,
    gameplay = 1,
    lab = 2,
    loading = 3,
    minigames = 4,
    globalMap = 5,
}

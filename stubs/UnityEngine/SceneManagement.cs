// Stand-in for the Unity engine's scene manager (not the real engine): scenes are the builders the
// host registers by build index; Engine.Frame loads them.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
        }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The loaded scene is replaced by this one on the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestLoad(sceneBuildIndex);
        }

        /// <summary>
        /// Progress grows to 0.9 over the next frames; once allowSceneActivation is set the scene
        /// is activated on a later frame, and the operation is done.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Engine.RequestLoadAsync(sceneBuildIndex);
        }

        public static Scene GetActiveScene()
        {
            return Engine.ActiveScene();
        }
    }

    public static class SceneUtility
    {
        /// <summary>
        /// The build index of the registered scene of that name, loaded or not; -1 if there is none.
        /// </summary>
        public static int GetBuildIndexByScenePath(string scenePath)
        {
            return Engine.BuildIndexByName(scenePath);
        }
    }
}

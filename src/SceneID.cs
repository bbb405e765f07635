/// <summary>
/// Names scene index 0, which is registered as the Loading scene.
/// </summary>
public enum SceneID
{
    LOADING = 0,
}

/// <summary>
/// Implementers refresh a base storage preview from data of type T.
/// </summary>
public interface IBaseStorageEditorPreview<T>
{
    void UpdatePreview(T data);
}

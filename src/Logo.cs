/*
 * Plays the movie texture assigned to the RawImage in a loop at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Logo : MonoBehaviour
{
    public RawImage image;
    private MovieTexture movie;

    private void Start()
    {
        movie = (MovieTexture)image.texture;
        movie.loop = true;
        movie.Play();
    }
}

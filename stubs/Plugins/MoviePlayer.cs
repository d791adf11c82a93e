// Stand-in for the native movie player plug-in: nothing is played. The player keeps what it was
// asked to play for the host to read, and counts as playing while enabled; the host disables it
// to end the movie.
using UnityEngine;

public class MoviePlayer : MonoBehaviour
{
    public static MoviePlayer Instance { get; private set; }

    public string movie { get; private set; }
    public string title { get; private set; }
    public string subtitleFile { get; private set; }
    public bool subtitlesShown { get; private set; }

    private void Awake()
    {
        Instance = this;
        enabled = false;
    }

    public void Load(string movie, string title, string subtitleFile)
    {
        this.movie = movie;
        this.title = title;
        this.subtitleFile = subtitleFile;
        subtitlesShown = SelrafenMoviePlayerBinding.useSubtitles;
        enabled = true;
        Debug.Log("MoviePlayer: playing \"" + movie + "\" (" + title + ")" + (subtitlesShown ? " with subtitles" : string.Empty));
    }
}

/// <summary>
/// The binding's settings; the subtitle choice is kept in PlayerPrefs.
/// </summary>
public static class SelrafenMoviePlayerBinding
{
    public static bool useSubtitles
    {
        get { return PlayerPrefs.GetInt("_movie_subtitles", 0) == 1; }
        set { PlayerPrefs.SetInt("_movie_subtitles", value ? 1 : 0); }
    }
}

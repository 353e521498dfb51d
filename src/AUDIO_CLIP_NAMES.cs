/// <summary>
/// String names of audio clips, one constant per sound event. Two pairs share a value: audio_error
/// and audio_puzzle_incorrect name the same clip, and so do audio_unmute and audio_place_tile, so
/// those events play identical sounds.
/// </summary>
public class AUDIO_CLIP_NAMES
{
    public const string audio_place_tile = "placetile";
   public const string audio_puzzle_corrent = "puzzlecomplete_correct";
    public const string audio_puzzle_incorrect = "puzzlecomplete_incorrect";
    public const string audio_remove_tile = "removetile";
    public const string audio_buttonPress = "buttonpress";
    public const string audio_correct_word = "correctword";
    public const string audio_screen_change = "swoosh";
    public const string audio_hint_one = "hint_1placed";
    public const string audio_hint_three = "hint_3removed";
public const string audio_error = "puzzlecomplete_incorrect";
    public const string audio_unmute = "placetile";

    public const string audio_purchase_complete = "applause";



}

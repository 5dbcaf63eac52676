// Stand-in for the NGUI UI library (the project's modified copy): UISlider, a progress bar the
// player can drag (no input is read here).
public class UISlider : UIProgressBar
{
}

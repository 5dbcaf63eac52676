// Stand-in for the NGUI UI library (the project's modified copy): UIScrollBar, the progress bar
// that shows and sets a scroll view's position.
public class UIScrollBar : UIProgressBar
{
}

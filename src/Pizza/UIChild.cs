namespace Talmeria.Pizza
{
    /// <summary>
    /// A piece of IMGUI that UIRoot keeps in its draw list: UpdateGUI runs front to back each frame
    /// and returns true when it holds the touch, DrawGUI paints back to front in OnGUI.
    /// </summary>
    public interface UIChild
    {
        void OnAttach();
        void OnDettach();
        bool IsShow();
        bool UpdateGUI(bool keyHold);
        void DrawGUI();
    }
}

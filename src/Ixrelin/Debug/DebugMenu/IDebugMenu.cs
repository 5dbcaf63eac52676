/*
 * Contract for a debug menu item: a label for the list, GUI drawing at a given scale, and Init,
 * Select, Update and Exit hooks.
 */
namespace Ixrelin.Debug.DebugMenu
{
    //
    //! DebugMenuアイテムのインターフェイス
    //
    public interface IDebugMenu
    {
        //
        //! リストに表示する文字列
        //
        string GetListString();

        //
        //! menu表示時のルーチン。
        //
        void DrawGUI(float scale);

        void Init();

        //
        //! リストから選ばれたときに呼ばれる。初期化を想定。
        //
        void Select();

        void Exit();

        void Update();
    }
}

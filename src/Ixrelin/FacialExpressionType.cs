namespace Ixrelin
{
    namespace Motion
    {
        //! 表情の種類
        public enum FacialExpressionType
        {
            // 未定義
            Default = 0,
            // 通常
            Normal,
            // かまえ
            Relax,
            // 微笑１
            Smile,
            // 笑顔１
            Laugh,
            // 怒り目１
            Anger,
            // 怒り目２
            Anger2,
            // 悲しい目
            Sad,
            // 驚き１
            Surprise,
            // 困惑
            Doubt,
            // 困惑
            Doubt2,
            //! 痛い
            Pain,
            //! 痛い２
            Pain2,
        }
    }
}

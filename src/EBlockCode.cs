namespace ZenleMex
{
    /// <summary>
    /// Block codes are grouped by their leading digits; values must stay unique and stable if
    /// levels store them as numbers.
    /// </summary>
    public enum EBlockCode
    {
        None = 0,
        BrickBig = 100200,
        BrickBigLeft = 100201,
        BrickBigRight = 100202,
        BrickBigColumn = 100203,
        Door = 500001,
        Door2 = 500002,
        DoorClosed = 500101,
        DoorClosed2 = 500102,
        DoorRed = 500501,
        DoorRed2 = 500502,
        DoorGreen = 500511,
        DoorGreen2 = 500512,
        DoorYellow = 500521,
        DoorYellow2 = 500522,
        DoorSaveIcon = 500900,
        QuestionBlock = 550100,
        SpikesBottom = 550200,
        SpikesTop = 550201,
        LadderLeft = 550400,
        LadderRight = 550401,
        LadderLeftOnlyTop = 550410,
        LadderRightOnlyTop = 550411,
        Water = 550500,
        WaterAnimation = 550501,
        Lava = 550600,
        LavaAnimation = 550601,
        BeltRLeft = 550700,
        BeltRCenter = 550701,
        BeltRRight = 550702,
        BeltLLeft = 550750,
        BeltLCenter = 550751,
        BeltLRight = 550752,
        Ice = 550800,
        FallingBlockFloor = 550900,
        FallingBlockCeiling = 550910,
        Saw = 551000,
        CircularSpikesBall = 551050,
        LeverBlockRed = 551100,
        LeverBlockGreen = 551101,
        LeverBlockYellow = 551102,

        /// <summary>
        /// Marks cells used for sprite collision rather than drawn blocks.
        /// </summary>
        SpriteCollision = 559900,
        LaserHorizontalLeftRed = 600000,
        LaserHorizontalRightRed = 600001,
        LaserVerticalTopRed = 600010,
        LaserVerticalBottomRed = 600011,
        LaserHorizontalLeftGreen = 600100,
        LaserHorizontalRightGreen = 600101,
        LaserVerticalTopGreen = 600110,
        LaserVerticalBottomGreen = 600111
    }
}

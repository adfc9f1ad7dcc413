using System;

/// <summary>
/// Map codes 1..99 cast straight to this type, so the four line and bomb pieces are 1..4 and the
/// ingredient is 5.
/// </summary>
public enum ItemsTypes
{
    NONE = 0,
    HORIZONTAL_STRIPPED = 1,
    VERTICAL_STRIPPED = 2,
    BOMB = 3,
    BOMB_CROSS = 4,
    INGREDIENT = 5,
    RAINBOW = 6
}

[Flags]
public enum SquareType
{
    None = 0,
    MOVABLE_ITEM = 1,
    HAS_ITEM = 2,
    COMMON = 4,
    GLASS = 8,
    ICE = 16,
    SOLIDBLOCK = 32,
    THRIVINGBLOCK = 64,
    CHAINS = 128
}

/// <summary>
/// The square codes of a level's mapData.squares.
/// </summary>
public enum SquareTypes
{
    NONE = 0,
    EMPTY = 1,
    GLASS = 2,
    ICE = 3,
    CHAINS = 4,
    SOLIDBLOCK = 5,
    THRIVINGBLOCK = 6
}

/// <summary>
/// The value is also the popup's index in PopUpManager's slots.
/// </summary>
public enum GameState
{
    Map,
    Playing,
    RegenLevel,
    Win,
    GameOver,
    BoughtMoves,
    QuitLevel,
    Shop,
    Reward,
    Settings,
    Lives
}

public enum Target
{
    SCORE,
    COLLECT,
    BLOCKS,
    INGREDIENT
}

public enum LIMIT
{
    MOVES,
    TIME
}

public enum LimitType
{
    Moves,
    Time
}

public enum PetType
{
    None,
    Cat,
    Rabbit,
    Wolf
}

public enum PetAgentState
{
    Idling,
    Moving,
    ReachingOther
}

public enum TutorState
{
    NONE,
    SWAP,
    SPECIAL,
    PET
}

/// <summary>
/// The value is the clip's index in AudioManager's soundSlots.
/// </summary>
public enum SoundID
{
    MATCH_3TO4,
    MATCH_5TO6,
    FAIL_MATCH,
    BOMBLINE,
    BOMBROMB,
    TASK_COMPLETED,
    TASK_COUNTER,
    NEED_MOVES,
    OPEN_POPUP,
    SHOP_BUY_ITEM,
    CAT_BOOST_ON,
    CAT_BOOST_OFF,
    RABBIT_BOOST_ON,
    RABBIT_BOOST_OFF,
    WOLF_BOOST_ON,
    WOLF_BOOST_OFF,
    BOOST_CAT,
    BOOST_RABBIT,
    BOOST_WOLF
}

public enum MusicID
{
    MAP,
    LEVEL
}

/// <summary>
/// The value is the particle's index in ParticleManager's slots.
/// </summary>
public enum ParticleCases
{
    DESTROY_ITEM,
    ROCKET_START,
    ROMB_BOMB,
    FIREFLIES,
    CAT_PUNCH,
    RABBIT_PUNCH,
    WOLF_PUNCH
}

public enum ParamType
{
    Score,
    TargetCollect,
    TargetBlocks,
    TargetIngr,
    Limit,
    NoUpdate
}

public enum ShopInAppItems
{
    coins1000,
    coins5000,
    coins10000
}

public enum ShopLocalItems
{
    boostCat,
    boostRabbit,
    boostWolf,
    lifes5,
    moves5
}

public enum SearchDirection
{
    Horizontal,
    Vertical
}

/*
 * Kinds of game entity with explicit values 0 to 29. FIRST and BASIC are other names for BUMPER
 * (0) and ZOOM_CAMERA_OUT (18), so FIRST to BASIC spans the first nineteen values. NONE is 25, not
 * 0, and the kinds declared after it run on to 29.
 */
namespace BRABEDOR
{
    public enum EntityType
    {
        //GAMEPLAY
        BUMPER = 0,
        GRABBER = 1,

        GOLDEN_INDICATOR = 2,
        INDICATOR = 3,

        /////COLLECTABLES
        COLLECTABLES = 4,
        COLLECTABLEHEALTH = 5,
        COLLECTABLESTAR = 6,

        //BRICKS        
        BRICK_HARD = 7,
        BRICK_HARD_STRAIGHT = 8,
        BRICK_STRAIGHT_RESPAWN = 9,
        BRICK_CURVE_RESPAWN = 10,

        //WALLS
        WALL0 = 11,
        WALL1 = 12,
        WALL2 = 13,
        WALL3 = 14,
        WALL4 = 15,
        WALL_BRIDGE = 16,

        //SPECIAL
        ZOOM_CAMERA_IN = 17,
        ZOOM_CAMERA_OUT = 18,

        ELECTRICHAZARD = 19,

        MISSILE_LAUNCHER = 20, 

        BRICK_ACCELERATOR_HARD = 21,

        FIREHAZARD = 22,
        FIREHAZARDANTI = 23,

        BRICK_WALL_JUMP = 24,

        NONE = 25,

        WALL_INVIS = 26,

        CANNON = 27,

        GOALPOST = 28,

        BULLET = 29,

        FIRST = BUMPER,
        BASIC = ZOOM_CAMERA_OUT
    };
}

/*
 * Holds a fixed catalogue of built-in icons for a radial menu, each given as a name string and a
 * list of categories, beside a separate list of user icons that starts empty. Both lists live in
 * static members, so every part of the program reads and changes the same two instances.
 * GetAllIcons merges them into a new list, built-in icons first and user icons after, in their
 * stored order. Built-in entries are grouped in blocks by category. Entries in the game-genre
 * blocks carry two categories, Gaming plus their genre, so a filter on Gaming also picks up those
 * blocks.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure
{
    /// <summary>
    /// Every member is static, so any instance of this class carries no state of its own. All
    /// callers share the catalogue and the user list through the type itself.
    /// </summary>
    public class RadialMenuIcons
    {
        /// <summary>
        /// Built once, when the type is first used, and the getter returns that same List object on
        /// every read. Having no setter stops the property from being pointed at another list, but
        /// callers can still add, remove or reorder entries, and every reader sees the change. Only
        /// the first entry is tagged Empty, so a filter on any other category leaves it out.
        /// Entries in the RPG, Action, AdventuresAndPuzzle, CompetitiveAndSports and
        /// SimulationAndStrategy blocks carry Gaming plus their genre. A Gaming filter returns the
        /// Gaming-only block plus all five genre blocks, ten entries each. In the block marked
        /// Numbers, the entries after Number9 carry the Letters category. Names are not unique:
        /// "IconSelector_MagicWand" appears once under Design and once under Gaming. A lookup that
        /// stops at the first name match therefore finds the Design entry, which comes earlier in
        /// the list. New entries added here will also appear in GetAllIcons in this list's order.
        /// </summary>
        public static List<StandardIcon> StandardIcons { get; } = new List<StandardIcon>
        {
            new StandardIcon(
                "",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Empty }
            ),

            // Design
            new StandardIcon(
                "IconSelector_AddComment",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_ArrowTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_ArtboardTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_BlendTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_BlurTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_CloneStamp",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Components",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_CropTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_CurvatureTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_DirectSelectionTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_DodgeTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_EditToolbar",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_EllipseTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_EraserTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Eyedropper",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_FrameTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_GradientTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_HandTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_HistoryBrush",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_LassoTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Layers",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Libraries",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_LineTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_MagicWand",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_MoveTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_PaintbrushTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_PatchTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_PenTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_PencilTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_PlaceImage",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Plugins",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_PolygonTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_RectangleTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_RectangularMarqueeTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Resources",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_RotateTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Section",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_SelectionTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_ShapeBuilder",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_SliceTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_StarTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_TypeTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_Widgets",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_WidthTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),
            new StandardIcon(
                "IconSelector_ZoomTool",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Design }
            ),

            // Gaming
            new StandardIcon(
                "IconSelector_A",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Armor",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_B",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Binoculars",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Chat",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Circle",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Coin",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Cross",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Dandruff",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Explosion",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_FirstAidKit",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Fist",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Gamepad",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Goal",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Grenade",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Headset",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Key",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Lightning",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Lock",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_MagicWand",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Map",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Paperclip",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Pistol",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_RadialMenu",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Shield",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Skull",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Square",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Sword",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Triangle",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_X",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),
            new StandardIcon(
                "IconSelector_Y",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Gaming }
            ),

            // RPG
            new StandardIcon(
                "IconSelector_Adventures",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Characters",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Equipment",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Fantasy",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_History",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Inventory",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Pumping",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Quests",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Skills",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),
            new StandardIcon(
                "IconSelector_Tasks",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.RPG
                }
            ),

            // Action
            new StandardIcon(
                "IconSelector_Action",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Adrenaline",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Battle",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Explosions",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Fight",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Jumps",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Racing",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Shooting",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Speed",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),
            new StandardIcon(
                "IconSelector_Weapons",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.Action
                }
            ),

            // AdventuresAndPuzzle
            new StandardIcon(
                "IconSelector_Artifacts",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Exploration",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Labyrinths",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Puzzles",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Secrecy",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Secrets",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Solving",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Travel",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Treasure",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),
            new StandardIcon(
                "IconSelector_Unexplored",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.AdventuresAndPuzzle
                }
            ),

            // CompetitiveAndSports
            new StandardIcon(
                "IconSelector_Athletes",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Competitions",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Multiplayer",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Rally",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Sports",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Stadium",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Strategy",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Tournament",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Victory",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),
            new StandardIcon(
                "IconSelector_Workout",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.CompetitiveAndSports
                }
            ),

            // SimulationAndStrategy
            new StandardIcon(
                "IconSelector_City",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Construction",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Development",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Economy",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Management",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Planning",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_StrategyResources",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Simulator",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_Strategies",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),
            new StandardIcon(
                "IconSelector_War",
                new List<RadialMenuIconCategory>
                {
                    RadialMenuIconCategory.Gaming, RadialMenuIconCategory.SimulationAndStrategy
                }
            ),

            // Numbers
            new StandardIcon(
                "IconSelector_Number0",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number1",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number2",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number3",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number4",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number5",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number6",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number7",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number8",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_Number9",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Numbers }
            ),
            new StandardIcon(
                "IconSelector_LetterA",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterB",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterC",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterD",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterE",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterF",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterG",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterH",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterI",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterJ",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterK",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterL",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterM",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterN",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterO",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterP",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterQ",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterR",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterS",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterT",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterU",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterV",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterW",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterX",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterY",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),
            new StandardIcon(
                "IconSelector_LetterZ",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Letters }
            ),

            // General
            new StandardIcon(
                "IconSelector_Backwards",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Crop",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Bluetooth",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Favorite",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Forward",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_LowVolume",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Microphone",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_MicrophoneOff",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Minus",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Music",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Mute",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Notifications",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Pause",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Play",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Plus",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Record",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Replay",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Settings",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_SkipBackward",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_SkipForward",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Stop",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Sync",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Toggle",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Tune",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Wifi",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),
            new StandardIcon(
                "IconSelector_Zoom",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.General }
            ),

            // Streaming and Broadcasting
            new StandardIcon(
                "IconSelector_AudioOverlay",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_FocusOnBox",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_Help",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_Menu",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_Recording",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_RestartRecording",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_Screenshot",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_Sound",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),
            new StandardIcon(
                "IconSelector_Timer",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.Streaming }
            ),

            // Video Editor
            new StandardIcon(
                "IconSelector_AddGluing",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_AddMarker",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_CopySelection",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_CreateGroup",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_CutAtCursor",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_CutSelection",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_ExportMedia",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_FrameBack",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_FrameForward",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_FreezeFrame",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_HideSelection",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_ImportMediaFiles",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_NewTextLayer",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_OpenEffectsPanel",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_OpenProjectSettings",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_PasteCopied",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_PlayStop",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_RedoAction",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_RepeatAction",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SaveProject",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SaveProjectAs",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SeamAndSelectFragment",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SeamBack",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SeamForward",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SeamForwardAndSelect",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SelectAll",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SplitAudioVideo",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_SplitClip",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
            new StandardIcon(
                "IconSelector_UndoAction",
                new List<RadialMenuIconCategory> { RadialMenuIconCategory.VideoEditor }
            ),
        };

        /// <summary>
        /// Unlike StandardIcons, this is a public field, so code outside this class can add to the
        /// list or replace it with another list. It starts empty (the target-typed new creates a
        /// List&lt;UserIcon&gt;), so GetAllIcons returns only the built-in icons until something
        /// fills it. Like the catalogue, it is shared by all callers as static state. If it is ever
        /// set to null, the AddRange call in GetAllIcons throws ArgumentNullException.
        /// </summary>
        public static List<UserIcon> UserIcons = new();

        /// <summary>
        /// Returns a combined view of both icon sources as the common RadialMenuIcon type. A new
        /// list is built on each call, so its Count is StandardIcons.Count plus UserIcons.Count at
        /// that moment. For example, after two user icons are added, the result holds every
        /// built-in entry followed by those two. Adding to or removing from the returned list
        /// leaves both static lists unchanged. Changes made to the static lists after the call do
        /// not show up in a list already returned.
        /// </summary>
        public static List<RadialMenuIcon> GetAllIcons()
        {
            // Built with no starting capacity, so the List may grow during the two AddRange calls.
            // The result is the same either way; this only affects how memory is allocated.
            var iconList = new List<RadialMenuIcon>();

            // Passing List<StandardIcon> where IEnumerable<RadialMenuIcon> is expected relies on
            // interface covariance. That only works for reference conversions, so StandardIcon
            // must be a reference type assignable to RadialMenuIcon. The result list therefore
            // holds the same icon objects as the catalogue, not copies. Built-in icons are added
            // first, so any index below StandardIcons.Count in the result refers to a catalogue
            // entry.
            iconList.AddRange(StandardIcons);
            // Added second, so user icons always follow the built-in ones and keep their own
            // order. For example, with no user icons, the result equals the catalogue alone. The
            // same covariance rule as the line above applies to UserIcon, so these are also the
            // stored objects themselves. Editing a property on one of them through the result also
            // changes it in UserIcons.
            iconList.AddRange(UserIcons);

            // The caller owns this list and may sort or filter it freely. The icon objects inside
            // it are still shared with the two static lists.
            return iconList;
        }
    }
}

/*
 * Kinds of story panel, one per story stage, with NONE as zero and the default.
 */
using Evdarel.Coop;
using UnityEngine;

public enum StoryPanelTypeEnum
{
    NONE,
    TITLE_STORY,
    TUTORIAL_STORY,
    CHERRYBLOSSOM_STORY,
    AUTUMNFOREST_STORY,
    SNOWCREST_STORY,
    STRATOSPHRE_STORY,
    GAMEEND_STORY
}

/*
 * Builds the default tutorial. BuildFlow gives the 35 stage types in play order. BuildStage names
 * the script "Default", creates one TutorialStage per type, each holding one task except Finish,
 * and returns them in that same order. Three campaign arcs pass a MissionType through their tasks:
 * Campaign01 through the first victory screen and chest opening, and Campaign02 and Campaign03
 * also through a setup-battle task before their battle. Nine stages are built with the required
 * flag set, and the card evolved is the same code name later swapped into the attack deck.
 */
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
    /// <summary>
    /// Subclass of TutorialScript that supplies both the flow order and the stage objects; it holds
    /// no fields of its own.
    /// </summary>
    public class TutorialScriptDefault : TutorialScript
    {
        /// <summary>
        /// Empty constructor; all setup, ScriptName included, happens in BuildStage.
        /// </summary>
        public TutorialScriptDefault()
        {
        }

        /// <summary>
        /// Returns a new array on each call; the inline comments name the MissionType used by each
        /// victory-screen and setup stage, matching the tasks BuildStage creates.
        /// </summary>
        public override TutorialStageType[] BuildFlow()
        {
            return new[]
            {
                TutorialStageType.Start,

                TutorialStageType.FirstBattle,
                TutorialStageType.FirstVictoryScreen, // MissionType = MissionType.Campaign01
                TutorialStageType.FirstChestOpening,
                TutorialStageType.NicknameSetup,
                TutorialStageType.GuardianPet,
                TutorialStageType.GuardianPetExplain,

                TutorialStageType.SetupSecondBattle, // Init, MissionType = MissionType.Campaign02
                TutorialStageType.SecondBattle,
                TutorialStageType.SecondVictoryScreen, // MissionType = MissionType.Campaign02
                TutorialStageType.SecondChestOpening,
                TutorialStageType.FreeChestClaim,
                TutorialStageType.BaseChestOpen,
                TutorialStageType.BaseChestSpeedUp,
                TutorialStageType.BaseChestRewards,

                TutorialStageType.FirstLevelUp,
                TutorialStageType.LevelUpExplain,
                TutorialStageType.EvolveCard,
                TutorialStageType.EvolveCardExplain,

                TutorialStageType.AttackDeckEdit,
                TutorialStageType.ExitDecksWindow,

                TutorialStageType.SetupThirdBattle, // Init, MissionType = MissionType.Campaign03
                TutorialStageType.ThirdBattle,
                TutorialStageType.ThirdVictoryScreen, // MissionType = MissionType.Campaign03
                TutorialStageType.ThirdChestOpening,

                TutorialStageType.GuardianHatch,
                TutorialStageType.GuardianFeed,
                TutorialStageType.GuardianFeedExplain,

                TutorialStageType.ReceiveTowerCard,
                TutorialStageType.PlaceTower,

                TutorialStageType.HeroSelection,

                TutorialStageType.SetupPVPBattle,
                TutorialStageType.PVPVictoryScreen,

                TutorialStageType.Achievements,
                TutorialStageType.Finish
            };
        }

        /// <summary>
        /// Each call builds new stage and task objects and also assigns ScriptName as a side
        /// effect.
        /// </summary>
        public override List<TutorialStage> BuildStage()
        {
            ScriptName = "Default";

            // required is true here and on eight later stages; the flag is handed to TutorialStage
            // and not read in this class.
            var S_00_Start = new TutorialStage(TutorialStageType.Start, required: true);
            // The Start stage's only task reports the Start step to analytics; the victory-screen
            // tasks send their own progress events from inside TSVictoryScreen.Run.
            S_00_Start.AddTask(new SendStepInfoToAnalytics(TutorialStageType.Start, TutorialStepType.Start));

            var S_01_FirstBattle = new TutorialStage(TutorialStageType.FirstBattle);
            // FirstBattle has no setup stage before it, unlike the second and third battles.
            S_01_FirstBattle.AddTask(new TSFirstBattle());

            var S_02_FirstVictoryScreen =
                new TutorialStage(TutorialStageType.FirstVictoryScreen, required: true);
            // Campaign01 makes TSVictoryScreen clear the first-battle flag and show the chest
            // dialog.
            S_02_FirstVictoryScreen.AddTask(new TSVictoryScreen(MissionType.Campaign01));

            var S_03_FirstChestOpening = new TutorialStage(TutorialStageType.FirstChestOpening);
            // The chest-opening task gets the same MissionType as the victory screen before it;
            // this pairing repeats for Campaign02 and Campaign03.
            S_03_FirstChestOpening.AddTask(new TSChestOpening(MissionType.Campaign01));

            var S_04_NicknameSetup = new TutorialStage(TutorialStageType.NicknameSetup);
            S_04_NicknameSetup.AddTask(new TSNicknameSetup());

            var S_05_GuardianPet = new TutorialStage(TutorialStageType.GuardianPet);
            S_05_GuardianPet.AddTask(new TSGuardianPet());

            var S_06_GuardianPetExplain = new TutorialStage(TutorialStageType.GuardianPetExplain);
            S_06_GuardianPetExplain.AddTask(new TSGuardianPetExplain());

            var S_07_SetupSecondBattle = new TutorialStage(TutorialStageType.SetupSecondBattle);
            // Sets up Campaign02 ahead of SecondBattle; the same type then goes to the second
            // victory-screen and chest tasks.
            S_07_SetupSecondBattle.AddTask(new TSSetupCampaignBattle(MissionType.Campaign02));

            var S_08_SecondBattle = new TutorialStage(TutorialStageType.SecondBattle);
            S_08_SecondBattle.AddTask(new TSSecondBattle());

            var S_09_SecondVictoryScreen =
                new TutorialStage(TutorialStageType.SecondVictoryScreen, required: true);
            // Campaign02 shows the congratulation dialog at TopLeftShort without clearing any
            // battle flag.
            S_09_SecondVictoryScreen.AddTask(new TSVictoryScreen(MissionType.Campaign02));

            var S_10_SecondChestOpening = new TutorialStage(TutorialStageType.SecondChestOpening);
            S_10_SecondChestOpening.AddTask(new TSChestOpening(MissionType.Campaign02));

            var S_11_FreeChestClaim = new TutorialStage(TutorialStageType.FreeChestClaim);
            S_11_FreeChestClaim.AddTask(new TSFreeChestClaim());

            var S_12_BaseChestOpen = new TutorialStage(TutorialStageType.BaseChestOpen);
            S_12_BaseChestOpen.AddTask(new TSBaseChestOpen());

            var S_13_BaseChestSpeedUp = new TutorialStage(TutorialStageType.BaseChestSpeedUp);
            S_13_BaseChestSpeedUp.AddTask(new TSBaseChestSpeedUp());

            var S_14_BaseChestRewards = new TutorialStage(TutorialStageType.BaseChestRewards, required: true);
            S_14_BaseChestRewards.AddTask(new TSBaseChestRewards());

            // Builds the FirstLevelUp stage with a TSLevelUp task; its place after
            // BaseChestRewards matches FirstLevelUp in BuildFlow.
            var S_15_LimitWindowTutorialCards =
                new TutorialStage(TutorialStageType.FirstLevelUp);
            S_15_LimitWindowTutorialCards.AddTask(new TSLevelUp());

            var S_16_LevelUpExplain = new TutorialStage(TutorialStageType.LevelUpExplain);
            S_16_LevelUpExplain.AddTask(new TSLevelUpExplain());


            var S_17_EvolveCard = new TutorialStage(TutorialStageType.EvolveCard);
            // "ElfArcher" is the card code name evolved here, and the same name is passed again at
            // AttackDeckEdit.
            S_17_EvolveCard.AddTask(new TSEvolveCard("ElfArcher"));

            var S_18_EvolveCardExplain = new TutorialStage(TutorialStageType.EvolveCardExplain, required: true);
            S_18_EvolveCardExplain.AddTask(new TSEvolveCardExplain());

            var S_19_AttackDeckEdit = new TutorialStage(TutorialStageType.AttackDeckEdit);
            // Named arguments pass "Wraith" as cardInDeckBaseCodeName and "ElfArcher" as
            // cardToChangeAtBaseCodeName.
            S_19_AttackDeckEdit.AddTask(new TSAttackDeckEdit(cardInDeckBaseCodeName: "Wraith", cardToChangeAtBaseCodeName: "ElfArcher"));

            var S_20_ExitDecksWindow = new TutorialStage(TutorialStageType.ExitDecksWindow, required: true);
            S_20_ExitDecksWindow.AddTask(new TSExitDecksWindow());

            var S_21_SetupThirdBattle = new TutorialStage(TutorialStageType.SetupThirdBattle);
            // Sets up Campaign03 ahead of ThirdBattle, mirroring the second-battle setup.
            S_21_SetupThirdBattle.AddTask(new TSSetupCampaignBattle(MissionType.Campaign03));

            var S_22_ThirdBattle = new TutorialStage(TutorialStageType.ThirdBattle);
            S_22_ThirdBattle.AddTask(new TSThirdBattle());

            var S_23_ThirdVictoryScreen =
                new TutorialStage(TutorialStageType.ThirdVictoryScreen, required: true);
            // Campaign03 makes the victory screen send its analytics event and skip the tutor
            // dialog.
            S_23_ThirdVictoryScreen.AddTask(new TSVictoryScreen(MissionType.Campaign03));

            var S_24_ThirdChestOpening = new TutorialStage(TutorialStageType.ThirdChestOpening);
            S_24_ThirdChestOpening.AddTask(new TSChestOpening(MissionType.Campaign03));

            var S_25_GuardianHatch = new TutorialStage(TutorialStageType.GuardianHatch);
            S_25_GuardianHatch.AddTask(new TSGuardianHatch());

            var S_26_GuardianFeed = new TutorialStage(TutorialStageType.GuardianFeed);
            S_26_GuardianFeed.AddTask(new TSGuardianFeed());

            var S_27_GuardianFeedExplain = new TutorialStage(TutorialStageType.GuardianFeedExplain, required: true);
            S_27_GuardianFeedExplain.AddTask(new TSGuardianFeedExplain());

            var S_28_ReceiveTowerCard = new TutorialStage(TutorialStageType.ReceiveTowerCard);
            S_28_ReceiveTowerCard.AddTask(new TSReceiveTowerCard());

            var S_29_PlaceTower = new TutorialStage(TutorialStageType.PlaceTower);
            // Passes the tower code name "UndeadTower" together with a Vector2 of (3, 3).
            S_29_PlaceTower.AddTask(new TSPlaceTower("UndeadTower", new Vector2(3, 3)));

            var S_30_HeroSelection = new TutorialStage(TutorialStageType.HeroSelection);
            S_30_HeroSelection.AddTask(new TSHeroSelection());


            var S_31_SetupPVPBattle = new TutorialStage(TutorialStageType.SetupPVPBattle);
            S_31_SetupPVPBattle.AddTask(new TSSetupPVPBattle());

            // The bare true is the same required flag that is passed by name elsewhere.
            var S_32_PVPVictoryScreen = new TutorialStage(TutorialStageType.PVPVictoryScreen, true);
            // Uses its own PVP victory task rather than TSVictoryScreen with MissionType.PVP.
            S_32_PVPVictoryScreen.AddTask(new TSPVPVictoryScreen());

            var S_33_Achievements = new TutorialStage(TutorialStageType.Achievements);
            S_33_Achievements.AddTask(new TSAchievements());


            // Finish is created without any task added.
            var S_34_Finish = new TutorialStage(TutorialStageType.Finish);


            // Lists all 35 stages, S_00 to S_34, in BuildFlow's order entry for entry; a stage
            // variable left out here would be built but not returned.
            return new List<TutorialStage>
            {
                S_00_Start, S_01_FirstBattle, S_02_FirstVictoryScreen, S_03_FirstChestOpening, S_04_NicknameSetup,
                S_05_GuardianPet, S_06_GuardianPetExplain, S_07_SetupSecondBattle, S_08_SecondBattle,
                S_09_SecondVictoryScreen, S_10_SecondChestOpening, S_11_FreeChestClaim, S_12_BaseChestOpen,
                S_13_BaseChestSpeedUp, S_14_BaseChestRewards, S_15_LimitWindowTutorialCards,
                S_16_LevelUpExplain, S_17_EvolveCard, S_18_EvolveCardExplain,
                S_19_AttackDeckEdit, S_20_ExitDecksWindow,
                S_21_SetupThirdBattle, S_22_ThirdBattle, S_23_ThirdVictoryScreen, S_24_ThirdChestOpening,
                S_25_GuardianHatch,
                S_26_GuardianFeed, S_27_GuardianFeedExplain, S_28_ReceiveTowerCard, S_29_PlaceTower,
                S_30_HeroSelection, S_31_SetupPVPBattle, S_32_PVPVictoryScreen, S_33_Achievements, S_34_Finish
            };
        }
    }
}

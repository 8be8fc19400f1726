// Content: the tuning definitions: interactions, postures, motives, buffs, professions and the
// global tuning (GlobalGameData with its TuningService).
using Assets.Scripts.Components;
using Assets.Scripts.Components.Buff;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Interactions;
using Assets.Scripts.Interactions.Definitions;
using Assets.Scripts.Service;
using UnityEngine;
using Reserve = Assets.Scripts.Interactions.InteractionTuning.InteractionReserve;

namespace Assets.Scripts.Content
{
    public static partial class GameContent
    {
        /// <summary>
        /// Filled by BuildInteractions. BuildLevel, BuildProfessions and BuildGlobalGameData read
        /// these fields, so BuildInteractions must run before them.
        /// </summary>
        static PickupCarryObject sPickUp;
        static GatherItem sGatherItem;
        static PlaceCarriedItemInStorage sPutInStorage;
        static LearnRecipe sLearnRecipe;
        static GoHere sGoHere;
        static PutDownCarriedObjectHere sPutDownHere;
        static ChangeProfession sChangeProfession;
        static ChaseCharacter sFollow;
        static GoToNearestStorage sGoToTown;
        static ObjectLinkedPostureDefinition sCarryPosture;
        static PostureDefinition sStandingPosture;
        static HarvestGatherableFromSource sHarvest;
        static ConstructBuilding sConstruct;
        static ShowStorageContents sShowStorage;
        static EatEdibleFromStorage sEatFromStorage;
        static PutDownInThisStorage sPutInThisStorage;
        static ShowShop sShowShop;
        static Eat sEat;
        static SleepInBed sSleep;
        static GetInParentedObject sGetInBed;
        static TendFarm sTendFarm;
        static ViewObject sViewCampfire;
        static SeigeObject sSiege;
        /// <summary>
        /// The interactions every character offers, listed in the order they are built at the end
        /// of BuildInteractions.
        /// </summary>
        static InteractionDefinition[] sCharacterInteractions;
        static Die sDie;
        static CollapseFromExhaustion sCollapse;
        static Sprite sBuildIcon;

        /// <summary>
        /// Filled by BuildMotivesAndBuffs, which reads sDie and sCollapse, so it runs after
        /// BuildInteractions and before BuildProfessions.
        /// </summary>
        static MotiveTuning[] sCharacterMotives;
        static MotiveTuning[] sEnemyMotives;
        static MotiveTuning sWorkMotive;
        static MotiveTuning sFightMotive;
        static MotiveTuning sEnemyMotive;

        /// <summary>
        /// Filled by BuildProfessions. The spawn points in BuildLevel use them.
        /// </summary>
        static ProfessionDefinition sVillager;
        static ProfessionDefinition sArchitect;
        static ProfessionDefinition sApprentice;
        static ProfessionDefinition sSquire;
        static ProfessionDefinition sBandit;
        static GlobalGameData sGlobalGameDataPrefab;

        /// <summary>An interaction definition with its tuning; names may use {0.Name} (actor) and {1.Name} (target).</summary>
        static T Def<T>(string name, string label, Reserve reserve, params MotiveAdvertisement[] advertised) where T : InteractionDefinition
        {
            // Def replaces the whole m_Tuning, and the icon is looked up under the same name as
            // the asset. ProvidedPosture starts as an empty AllowedPosture, and callers overwrite
            // it where a posture is provided. Every definition made here weighs distance in its
            // score.
            T definition = Asset<T>(name);
            definition.Set("m_Tuning", new InteractionTuning
            {
                LocalizedName = label,
                Icon = Icon(name),
                ReserveType = reserve,
                AdvertisedMotives = advertised,
                ProvidedPosture = new AllowedPosture(),
                ConsiderDistanceInScore = true,
            });
            return definition;
        }

        /// <summary>
        /// granted defaults to 0. For example, Eat advertises 1 for FOOD and grants 50.
        /// </summary>
        static MotiveAdvertisement Ad(Motive motive, float advertised, float granted = 0f)
        {
            return new MotiveAdvertisement { Motive = motive, AdvertisedValue = advertised, GrantedValue = granted };
        }

        static AllowedPosture Posture(PostureType type, PostureStipulation stipulation = PostureStipulation.NONE)
        {
            return new AllowedPosture { PostureType = type, Stipulation = stipulation };
        }

        /// <summary>Who may start it: the player (user directed) and autonomy; code and motives in distress always may.</summary>
        static T Allow<T>(T definition, bool userDirected, bool autonomous) where T : InteractionDefinition
        {
            // Allow writes into the Tuning that Def set, so it has to wrap a Def call and never
            // come before it.
            definition.Tuning.AllowUserDirected = userDirected;
            definition.Tuning.AllowAutonomous = autonomous;
            return definition;
        }

        static void BuildInteractions()
        {
            // Shared by the two buff calls in this method.
            const BuffDefinition.BuffAlignment good = BuffDefinition.BuffAlignment.POSITIVE;
            sBuildIcon = Icon("BuildIcon");
            // PickUp provides CARRYING_OBJECT with the target stipulation, and PutInStorage and
            // Eat require exactly that posture. Those two can therefore act only on what was
            // picked up. PutDownHere, PutInThisStorage and PutDown accept any carried object.
            AllowedPosture[] carryingTarget = { Posture(PostureType.CARRYING_OBJECT, PostureStipulation.IS_TARGET) };
            AllowedPosture[] carrying = { Posture(PostureType.CARRYING_OBJECT) };

            sPickUp = Def<PickupCarryObject>("PickUp", "Pick up {1.Name}", Reserve.SINGLE);
            sPickUp.Tuning.ProvidedPosture = carryingTarget[0];
            sGatherItem = Def<GatherItem>("GatherItem", "Gather {1.Name}", Reserve.SINGLE, Ad(Motive.DO_WORK, 1f));
            // Gathering is allowed while standing or while already carrying.
            sGatherItem.Tuning.AllowedPostures = new[] { Posture(PostureType.STANDING), carrying[0] };
            sPutInStorage = Def<PlaceCarriedItemInStorage>("PutInStorage", "Store {1.Name}", Reserve.GENERIC);
            sPutInStorage.Tuning.AllowedPostures = carryingTarget;
            // These user-directed commands are never chosen by autonomy.
            sLearnRecipe = Allow(Def<LearnRecipe>("LearnRecipe", "Study a recipe", Reserve.NONE), true, false);
            sGoHere = Allow(Def<GoHere>("GoHere", "Go here", Reserve.NONE), true, false);
            sPutDownHere = Allow(Def<PutDownCarriedObjectHere>("PutDownHere", "Put down here", Reserve.NONE), true, false);
            sPutDownHere.Tuning.AllowedPostures = carrying;
            sChangeProfession = Allow(Def<ChangeProfession>("ChangeProfession", "Change profession", Reserve.NONE), true, false);
            sFollow = Def<ChaseCharacter>("Follow", "Follow {1.Name}", Reserve.GENERIC);
            sGoToTown = Def<GoToNearestStorage>("GoToTown", "Go to town", Reserve.NONE);

            // PutDown is the carry posture's way back to standing and is also in the character
            // interaction list.
            PutDownCarriedObject putDown = Def<PutDownCarriedObject>("PutDown", "Put down what you carry", Reserve.GENERIC);
            putDown.Tuning.AllowedPostures = carrying;
            sCarryPosture = Asset<ObjectLinkedPostureDefinition>("CarryPosture");
            // Set returns the posture, so the calls chain. Leaving the carry posture runs putDown.
            sCarryPosture.Set("m_PostureType", PostureType.CARRYING_OBJECT).Set("m_LocalizedName", "Carrying {1.Name}").Set("m_TransitionToStanding", putDown);
            sCarryPosture.AttachmentBoneName = "CarrySlot";
            sStandingPosture = Asset<PostureDefinition>("StandingPosture");
            sStandingPosture.Set("m_PostureType", PostureType.STANDING).Set("m_LocalizedName", "Standing");

            sHarvest = Def<HarvestGatherableFromSource>("Harvest", "Harvest {1.Name}", Reserve.SINGLE, Ad(Motive.DO_WORK, 1f));
            // A harvest can reach other sources within a radius of 10.
            sHarvest.HarvestMultipleRadius = 10;
            sConstruct = Def<ConstructBuilding>("Construct", "Build {1.Name}", Reserve.MULTIPLE, Ad(Motive.DO_WORK, 1f));
            // Each construction grants the Architect profession 20 experience.
            sConstruct.Tuning.ExperienceGains = new[] { new ProfessionFloatPair { Profession = ProfessionType.Architect, Value = 20f } };
            sShowStorage = Allow(Def<ShowStorageContents>("ShowStorage", "View stored goods", Reserve.NONE), true, false);
            sShowShop = Allow(Def<ShowShop>("ShowShop", "Trade", Reserve.NONE), true, false);
            sShowShop.SpawnSlot = SlotComponent.SlotName.DECORATION_SLOT_0;
            sPutInThisStorage = Def<PutDownInThisStorage>("PutInThisStorage", "Store carried goods in {1.Name}", Reserve.MULTIPLE);
            sPutInThisStorage.Tuning.AllowedPostures = carrying;
            // Eat advertises 1 for FOOD but grants 50 when done. EatFromStorage below advertises
            // the same 1 and hands over to this interaction.
            sEat = Def<Eat>("Eat", "Eat {1.Name}", Reserve.GENERIC, Ad(Motive.FOOD, 1f, 50f));
            sEat.Tuning.AllowedPostures = carryingTarget;
            sEatFromStorage = Def<EatEdibleFromStorage>("EatFromStorage", "Eat from {1.Name}", Reserve.MULTIPLE, Ad(Motive.FOOD, 1f));
            sEatFromStorage.EatContinuation = sEat;

            // At these rates, 4 hours of sleep give 100 energy, while a nap gives 12 per hour.
            // Sleep needs the in-bed target posture.
            sSleep = Def<SleepInBed>("SleepInBed", "Sleep in {1.Name}", Reserve.SINGLE, Ad(Motive.ENERGY, 1f));
            sSleep.NapLocalizedName = "Nap";
            sSleep.EnergyGainPerHourSleep = 25;
            sSleep.EnergyGainPerHourNap = 12;
            sSleep.Tuning.AllowedPostures = new[] { Posture(PostureType.LYING_IN_BED, PostureStipulation.IS_TARGET) };
            // The WellRested buff adds 10 mood for 240 minutes. Its band value of 100 is a chance
            // in percent, so it is always added.
            sSleep.Tuning.BuffAdditions = new[] { Band(Buff("WellRested", "Well rested", good, 10, Motive.UNKNOWN, 240), 100f) };
            sGetInBed = Def<GetInParentedObject>("GetInBed", "Get in {1.Name}", Reserve.SINGLE);
            // GetInBed provides exactly the posture that Sleep requires.
            sGetInBed.Tuning.ProvidedPosture = sSleep.Tuning.AllowedPostures[0];
            sGetInBed.RoutingSlots = new[] { SlotComponent.SlotName.ROUTING_SLOT_0 };
            // GetOutOfBed is the bed posture's way back to standing, and it needs LYING_IN_BED
            // without any stipulation.
            GetOutOfParentedObject getOut = Def<GetOutOfParentedObject>("GetOutOfBed", "Get out of bed", Reserve.GENERIC);
            getOut.Tuning.AllowedPostures = new[] { Posture(PostureType.LYING_IN_BED) };
            sGetInBed.PostureDefinition = Asset<ObjectLinkedPostureDefinition>("BedPosture");
            sGetInBed.PostureDefinition.Set("m_PostureType", PostureType.LYING_IN_BED).Set("m_LocalizedName", "In {1.Name}").Set("m_TransitionToStanding", getOut);
            // While in bed, the character is attached to the bed's first containment slot.
            sGetInBed.PostureDefinition.AttachmentSlotName = SlotComponent.SlotName.CONTAINMENT_SLOT_0;
            sGetInBed.PostureDefinition.IdleAnimation = 1;

            sTendFarm = Def<TendFarm>("TendFarm", "Tend {1.Name}", Reserve.SINGLE, Ad(Motive.DO_WORK, 1f));
            sTendFarm.Tuning.ExperienceGains = new[] { new ProfessionFloatPair { Profession = ProfessionType.Villager, Value = 10f } };
            // Sitting by the fire lasts 60, needs a route, may be broken off for a social, and
            // grants 30 RELAX.
            sViewCampfire = Def<ViewObject>("SitByFire", "Sit by {1.Name}", Reserve.MULTIPLE, Ad(Motive.RELAX, 1f, 30f));
            sViewCampfire.ViewTime = 60;
            sViewCampfire.RequireRoute = true;
            sViewCampfire.Tuning.CanBeInterruptedForSocials = true;
            // Siege is only ever started by the player.
            sSiege = Allow(Def<SeigeObject>("Siege", "Destroy {1.Name}", Reserve.SINGLE), true, false);

            // Offered by every character, to others or to itself.
            SocialB listen = Def<SocialB>("Listen", "Listen to {1.Name}", Reserve.GENERIC);
            Chat chat = Def<Chat>("Chat", "Chat with {1.Name}", Reserve.GENERIC, Ad(Motive.SOCIALIZE, 1f, 30f));
            // Chat and AskToBecomeApprentice share the same Listen definition as their other side.
            chat.SocialBDefinition = listen;
            // Half an hour of game time (under 2 s) for the listener to stop and turn to the speaker.
            chat.WaitForResponseTimeOutMinutes = 30;
            // The GoodChat buff adds 10 mood for 120 minutes, with a 100% chance.
            chat.Tuning.BuffAdditions = new[] { Band(Buff("GoodChat", "Had a nice chat", good, 10, Motive.UNKNOWN, 120), 100f) };
            // Asking advertises half as much SOCIALIZE as chat and grants 10.
            AskToBecomeApprentice ask = Def<AskToBecomeApprentice>("AskToBecomeApprentice", "Take {1.Name} as apprentice", Reserve.GENERIC, Ad(Motive.SOCIALIZE, 0.5f, 10f));
            ask.SocialBDefinition = listen;
            ask.WaitForResponseTimeOutMinutes = 30;
            CombatInteractionA attack = Def<CombatInteractionA>("Attack", "Attack {1.Name}", Reserve.GENERIC, Ad(Motive.BE_ENEMY_UNIT, 1f));
            // Attack names Defend as its other side, and Defend retaliates with Attack, so the two
            // definitions refer to each other.
            attack.CombatBDefinition = Def<CombatInteractionB>("Defend", "Defend against {1.Name}", Reserve.GENERIC);
            attack.CombatBDefinition.RetaliateInteraction = attack;
            // These four are never user directed. Only autonomy picks them, and DefendTown
            // continues with Follow.
            DefendTown defendTown = Allow(Def<DefendTown>("DefendTown", "Defend the town", Reserve.NONE, Ad(Motive.FIGHT, 1f)), false, true);
            defendTown.Continuation = sFollow;
            DesertTown desert = Allow(Def<DesertTown>("DesertTown", "Desert the town", Reserve.NONE, Ad(Motive.RELAX, 1f)), false, true);
            ApprenticeHelpMaster helpMaster = Allow(Def<ApprenticeHelpMaster>("HelpMaster", "Help master", Reserve.GENERIC, Ad(Motive.DO_WORK, 1f)), false, true);
            ReturnToLeashArea returnHome = Allow(Def<ReturnToLeashArea>("ReturnToLeash", "Return home", Reserve.NONE, Ad(Motive.BE_ENEMY_UNIT, 1f)), false, true);
            sCharacterInteractions = new InteractionDefinition[] { chat, ask, attack, sFollow, defendTown, desert, helpMaster, returnHome, putDown };

            // Queued by motives in distress.
            sDie = Allow(Def<Die>("Die", "Die", Reserve.NONE), false, false);
            // Collapse grants 25 energy.
            sCollapse = Allow(Def<CollapseFromExhaustion>("Collapse", "Collapse from exhaustion", Reserve.NONE, Ad(Motive.ENERGY, 0f, 25f)), false, false);
        }

        /// <summary>
        /// A buff solves a motive on apply only when motiveToSolve is given. expireMinutes defaults
        /// to 0. Re-adding a buff refreshes its time instead of stacking it.
        /// </summary>
        static BuffDefinition Buff(string name, string label, BuffDefinition.BuffAlignment alignment, int mood, Motive motiveToSolve = Motive.UNKNOWN, int expireMinutes = 0)
        {
            BuffDefinition buff = Asset<BuffDefinition>(name);
            buff.LocalizedName = label;
            buff.Icon = Icon(name);
            buff.Alignment = alignment;
            // The only stat the buff changes is MOOD, by the given amount.
            buff.AppliedStats = new[] { new StatisticComponent.StatValuePair { Type = StatisticComponent.StatType.MOOD, BaseValue = mood } };
            buff.MotiveToSolve = motiveToSolve;
            buff.AutoSolveForMotiveOnApply = motiveToSolve != Motive.UNKNOWN;
            buff.ExpireTimeInMinutes = expireMinutes;
            buff.ReAddAction = BuffDefinition.ReAddActionType.REFRESH_TIME;
            buff.ThoughtBalloonWeight = 50f;
            return buff;
        }

        /// <summary>A buff band: a chance in percent for interactions, a band's lower bound for motives.</summary>
        static BuffFloatPair Band(BuffDefinition buff, float threshold)
        {
            return new BuffFloatPair { Buff = buff, Threshold = threshold };
        }

        /// <summary>A motive that falls by decayPerHour, with the buffs of its bands (percent of full, highest first).</summary>
        static DecayWithBuffsMotiveTuning DecayingMotive(string name, Motive motive, int intensity, float start, float decayPerHour, InteractionDefinition distress, params BuffFloatPair[] bands)
        {
            // Bands are read as percentages of full because UsePercentageTimes is set.
            DecayWithBuffsMotiveTuning tuning = Asset<DecayWithBuffsMotiveTuning>(name);
            tuning.Set("m_DesireType", motive).Set("m_BaseIntensity", intensity);
            tuning.StartingValue = start;
            tuning.DecayPerHour = decayPerHour;
            tuning.DistressInteraction = distress;
            tuning.UsePercentageTimes = true;
            tuning.BuffAdditionTimes = bands;
            return tuning;
        }

        /// <summary>A motive that stays at its intensity.</summary>
        static MotiveTuning ConstantMotive(string name, Motive motive, int intensity)
        {
            return Asset<MotiveTuning>(name).Set("m_DesireType", motive).Set("m_BaseIntensity", intensity);
        }

        static void BuildMotivesAndBuffs()
        {
            const BuffDefinition.BuffAlignment bad = BuffDefinition.BuffAlignment.NEGATIVE;

            // Health starts at 100, changes by -2 per hour, has no bands, and queues Die in
            // distress. Characters and enemies share this one instance.
            DecayWithBuffsMotiveTuning health = DecayingMotive("HealthMotive", Motive.HEALTH, 50, 100f, -2f, sDie);
            // Taking energy as an example: above 30% there is no buff (a null band), from 10% to
            // 30% the character is Tired (-10 mood), and below 10% Exhausted (-40). At 25%, the
            // highest band whose lower bound is not above the value is Tired. Food follows the
            // same pattern, and social switches to Lonely below 20%.
            sCharacterMotives = new MotiveTuning[]
            {
                health,
                DecayingMotive("EnergyMotive", Motive.ENERGY, 60, 80f, 3f, sCollapse, Band(null, 30f),
                    Band(Buff("Tired", "Tired", bad, -10, Motive.ENERGY), 10f), Band(Buff("Exhausted", "Exhausted", bad, -40, Motive.ENERGY), 0f)),
                DecayingMotive("FoodMotive", Motive.FOOD, 80, 70f, 3f, null, Band(null, 30f),
                    Band(Buff("Hungry", "Hungry", bad, -10, Motive.FOOD), 10f), Band(Buff("Starving", "Starving", bad, -40, Motive.FOOD), 0f)),
                DecayingMotive("SocialMotive", Motive.SOCIALIZE, 25, 60f, 3f, null, Band(null, 20f), Band(Buff("Lonely", "Lonely", bad, -20, Motive.SOCIALIZE), 0f)),
                DecayingMotive("RelaxMotive", Motive.RELAX, 20, 70f, 2f, null),
            };
            // Enemies have only health; their profession adds the rest.
            sEnemyMotives = new MotiveTuning[] { health };
            // Constant motives hold their intensity. The professions add them, so these must be
            // built before BuildProfessions.
            sWorkMotive = ConstantMotive("WorkMotive", Motive.DO_WORK, 20);
            sFightMotive = ConstantMotive("FightMotive", Motive.FIGHT, 30);
            sEnemyMotive = ConstantMotive("EnemyMotive", Motive.BE_ENEMY_UNIT, 30);
        }

        /// <summary>
        /// Equipment and recipes start empty, not null, and the callers below replace them where
        /// needed.
        /// </summary>
        static ProfessionDefinition Profession(string name, string label, ProfessionType type, ProfessionActivity activities, params MotiveTuning[] motives)
        {
            ProfessionDefinition profession = Asset<ProfessionDefinition>(name);
            profession.ProfType = type;
            profession.LocalizedName = label;
            profession.Icon = Icon(name);
            profession.KnownActivities = activities;
            profession.AddedMotives = motives;
            profession.InitialEquipment = new EquipmentDefinitionComponent[0];
            profession.KnownRecipes = new RecipeComponent.RecipeLevelAndExperience[0];
            return profession;
        }

        static RecipeComponent.RecipeLevelAndExperience Known(RecipeComponent recipe, int level)
        {
            return new RecipeComponent.RecipeLevelAndExperience { Recipe = recipe, LevelRequired = level };
        }

        /// <summary>After BuildItems and BuildWorldObjects: professions equip items and know building recipes.</summary>
        static void BuildProfessions()
        {
            // The basic gathering flags shared by Villager and both architect professions.
            const ProfessionActivity gatherer = ProfessionActivity.StockGatherables | ProfessionActivity.ChopTrees;
            sVillager = Profession("Villager", "Villager", ProfessionType.Villager,
                gatherer | ProfessionActivity.Mine | ProfessionActivity.TendFarm, sWorkMotive);
            // Apprentice and Architect share ProfessionType.Architect. The apprentice is marked as
            // such and linked from the architect.
            sApprentice = Profession("ArchitectApprentice", "Apprentice Architect", ProfessionType.Architect, gatherer | ProfessionActivity.Build, sWorkMotive);
            sApprentice.IsApprenticeProfession = true;
            sArchitect = Profession("Architect", "Architect", ProfessionType.Architect, gatherer | ProfessionActivity.Build, sWorkMotive);
            sArchitect.LinkedProfession = sApprentice;
            // The architect needs level 1 for the shop, and the apprentice needs level 1 for the
            // house. The first spawn point starts its architect at level 2.
            sArchitect.KnownRecipes = new[] { Known(sStorage, 0), Known(sHouse, 0), Known(sShop, 1) };
            sApprentice.KnownRecipes = new[] { Known(sStorage, 0), Known(sHouse, 1) };
            // The squire has both a work and a fight motive. It starts with a sword and a tunic
            // and runs when sent with GoHere.
            sSquire = Profession("Squire", "Squire", ProfessionType.Squire, ProfessionActivity.StockGatherables | ProfessionActivity.Fight, sWorkMotive, sFightMotive);
            sSquire.InitialEquipment = new[] { sSword, sTunic };
            sSquire.AlwaysDisplayHandEquipment = true;
            sSquire.GoHereWalkStyle = RoutingComponent.WalkStyle.Run;
            sBandit = Profession("Bandit", "Bandit", ProfessionType.GenericEnemy, ProfessionActivity.Fight, sEnemyMotive);
            // Bandits gain no experience and are hidden from the character panel.
            sBandit.AllowExperienceGains = false;
            sBandit.ShowInCharacterPanel = false;
            // The token item is tied to the Squire profession, so this must follow BuildItems.
            sToken.Profession = sSquire;
        }

        /// <summary>The global data prefab (ServiceInitScript's fallback) with the TuningService and its references.</summary>
        static void BuildGlobalGameData()
        {
            // The TuningService copies the interaction, posture and icon fields, so
            // BuildInteractions must run before this method or those fields are null.
            GameObject prefab = ContentUtil.Prefab("GlobalGameData");
            sGlobalGameDataPrefab = prefab.AddComponent<GlobalGameData>();
            TuningService tuning = prefab.AddComponent<TuningService>();
            tuning.PickUpInteraction = sPickUp;
            tuning.GatherItemInteraction = sGatherItem;
            tuning.PutInStorageInteraction = sPutInStorage;
            tuning.LearnRecipe = sLearnRecipe;
            tuning.GoHere = sGoHere;
            tuning.ChangeProfession = sChangeProfession;
            tuning.ChaseTargetInteraction = sFollow;
            tuning.GoToTownInteraction = sGoToTown;
            tuning.CarryPostureDefinition = sCarryPosture;
            tuning.StandingPostureDefinition = sStandingPosture;
            tuning.InteractionIconBuild = sBuildIcon;
            tuning.UnknownInteractionIcon = Icon("UnknownInteractionIcon");
            // The three cursors are 1 × 1 textures.
            tuning.MouseCursorInteractable = new Texture2D(1, 1);
            tuning.MouseCursorWalkable = new Texture2D(1, 1);
            tuning.MouseCursorSelectable = new Texture2D(1, 1);
            tuning.ValidPlacementTransparent = Blank();
            tuning.InvalidPlacement = Blank();
            tuning.NotYetBuilt = Blank();
        }
    }
}

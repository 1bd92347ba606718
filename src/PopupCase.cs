/*
 * Popup situations, ranging from network and maintenance problems to purchases, battle actions and
 * clan management. Values run implicitly from 0 to 30 in declaration order, so inserting a member
 * partway through the list renumbers every member after it.
 */
using UnityEngine;

public enum PopupCase
{
    GeneralNetProblem,
    AttackSettingsUpdateFailed,
    NoConnectionToDatabase,
    CantGetMatchMakingList,
    UserBeingAttacked,
    UserBanned,
    Reconnecting,
    PurchaseConfirm,
    FindUserByMatchFailed,
    BugReportSendSucceded,
    BugReportSendFailed,
    Building,
    CantAttackPlayer,
    SaveSettings,
    Surrender,
    Disconnected,
    EndReplay,
    ApproachingMaintenance,
    MaintenanceStarted,
    UnderMaintenance,
    MainMenuQuitGame,
    ChangeServer,
    ServerOverload,
    AfkDisconnect,
    LeaveClan,
    DeleteClan,
    PromoteClanMember,
    DemoteClanMember,
    KickClanMember,
    AbandonClanLeadership,
    NoWiFiOrCableConnection,
}

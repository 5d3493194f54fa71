// Namespaces the game's files import without using anything from them.
namespace Project.Utility { }
namespace Project.GameModel { }
namespace Project.UniStoreServer { }
namespace PlayerData { }
namespace Assets.UiItems.Scripts.Abilities { }

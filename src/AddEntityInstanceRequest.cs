/*
 * Sends an entity instance as JSON through the AddEntityInstance request and, on success, adds it
 * to the local user's entities.
 */
using GameSparks.Api.Responses;

public class AddEntityInstanceRequest : Request {

  private Core.Settings.EntityInstance entity;

	public AddEntityInstanceRequest(Core.Settings.EntityInstance entity) : base("AddEntityInstance") {
		this.entity = entity;
		AddJson("entityInstance", "json", entity.ToJson(), false);
  }

  protected override void SuccessCallback(LogEventResponse response) {
    // The entity is added before the change notification, so listeners already find it in the
    // list.
    User.LocalUser.DefendSettings.Entities.Add(entity);
    User.LocalUser.OnEntitiesListchanged();
    base.SuccessCallback(response);
  }
}

namespace GalsaNia.BW.Game.Core.WebServices
{
    public class AchievementService : BaseService
    {
        public AchievementService(JsonRpcMessageQueue queue, string url) : base(queue, url) { }
    }
}

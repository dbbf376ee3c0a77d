/*
 * Defines a campaign service with a parameterless Process method that has an empty body.
 */
namespace Selroro.Server.Service.Implementation.Marketing.Campaign
{
    public class CampaignService
    {
        public void Process()
        {

        }
    }
}

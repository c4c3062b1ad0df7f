/*
 * Data shapes for promo code campaigns: a campaign with its rewards, date window and codes, and
 * small wrappers that carry lists of campaigns or codes, a saved campaign id, or a check result
 * naming who redeemed a code.
 */
using System;

namespace LansaLix.Ares.Networking
{

    public class PromoCodeCampaignsWrapper
    {
        /// <summary>
        /// Arrays default to empty rather than null, so a missing field can be looped over without
        /// a null check.
        /// </summary>
        public PromoCodeCampaign[] promoCodeCampaigns = new PromoCodeCampaign[0];
    }

    public class PromoCodeCampaignCodesWrapper
    {
        public string[] promoCodeCampaignCodes = new string[0];
    }

    public class SavePromoCodeCampaignWrapper
    {
        public int promoCodeCampaignId;
    }

    public class CheckPromoCodeCampaignCodeWrapper
    {
        /// <summary>
        /// Starts as an empty campaign, not null; codeRedeemedByPlayerId stays empty unless set.
        /// </summary>
        public PromoCodeCampaign promoCodeCampaign = new PromoCodeCampaign();
        public string codeRedeemedByPlayerId = string.Empty;
    }

    [Serializable]
    public class PromoCodeCampaign
    {
        public int id;
        //string(200)
        public string name = "";
        //string(50)
        public string codeType = "";

        public int codesTotal;

        //array of ints that map to backends in ioapurchasedata
        public int[] rewardIapItemCodes = new int[0];
        //array of cosmetic ids
        public string[] rewardCosmeticItemIds = new string[0];

        /// <summary>
        /// Both dates default to DateTime.MinValue, so a campaign with no dates set has a
        /// zero-length window at the minimum date.
        /// </summary>
        public DateTime startDateUtc = DateTime.MinValue;
        public DateTime endDateUtc = DateTime.MinValue;

        public PromoCodeCampaignCode[] codes = new PromoCodeCampaignCode[0];
    }

    [Serializable]
    public class PromoCodeCampaignCode
    {
        //string(200)
        public string code = "";
    }
}

namespace IxvoMex.Model
{
    /// <summary>
    /// PartnerWalletDetail
    /// </summary>
    public class PartnerWalletDetail
    {
        /// <summary>
        /// Gets or sets Name
        /// </summary>
        public string Name
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets WalletId
        /// </summary>
        public int WalletId
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets . Balance
        /// </summary>
        public double Balance
        {
            get;set;
        }

        /// <summary>
        /// Gets or sets . QuadaTraCreditUsed
        /// </summary>
        public bool QuadaTraCreditUsed
        {
            get;set;
        }

        /// <summary>
        /// No constructor sets defaults, so IsInUse and QuadaTraCreditUsed both start false.
        /// </summary>
        public bool IsInUse
        {
            get;set;
        }
    }
}

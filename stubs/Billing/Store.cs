// Stand-in for the app store's in-app billing service. Not the store; only what the game calls.
using System;

namespace Billing
{
    /// <summary>
    /// The store's answer to a purchase request.
    /// </summary>
    public class PurchaseAnswer
    {
        public string ProductId { get; private set; }
        public bool IsPaid { get; private set; }

        public PurchaseAnswer(string productId, bool isPaid)
        {
            ProductId = productId;
            IsPaid = isPaid;
        }
    }

    /// <summary>
    /// There is no store here and nothing can be paid for: every purchase answers not paid. Only a
    /// test may ask, through its own call to AnswerNextPurchasePaidForTest, for the next purchase
    /// to answer paid. No key, setting or file changes that.
    /// </summary>
    public static class Store
    {
        private static bool s_AnswerNextPaid;

        /// <summary>
        /// Asks to buy a product; the answer is given to onAnswer before this returns.
        /// </summary>
        public static void Purchase(string productId, Action<PurchaseAnswer> onAnswer)
        {
            bool paid = s_AnswerNextPaid;
            s_AnswerNextPaid = false;

            PurchaseAnswer answer = new PurchaseAnswer(productId, paid);
            Console.WriteLine("store: purchase of " + productId + " answered " + (paid ? "paid" : "not paid"));
            if (onAnswer != null)
            {
                onAnswer(answer);
            }
        }

        /// <summary>
        /// For tests only: the next purchase, and only that one, answers paid.
        /// </summary>
        public static void AnswerNextPurchasePaidForTest()
        {
            s_AnswerNextPaid = true;
        }

        /// <summary>
        /// For tests: the next purchase answers not paid.
        /// </summary>
        public static void ResetForTest()
        {
            s_AnswerNextPaid = false;
        }
    }
}

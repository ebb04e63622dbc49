/*
 * Exercises Purchaser.CheckSubscriptionValidity against hand-built receipts. The constructor
 * registers two subscriptions and one consumable. Bought writes a receipt into the named product,
 * with a purchase time some days back and a purchase state. Each test then reads whether a
 * subscription counts as active, which product it came from and when it expires.
 */
using System;
using System.Text.Json;
using ELBELIA;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Snowball.Tests
{
	public class PurchaserTests : GameTest
	{
		Purchaser purchaser;

		public PurchaserTests()
		{
			Start(false);
			purchaser = new GameObject("purchaser").AddComponent<Purchaser>();
			purchaser.Initialize(new[]
			{
				Info("week", ProductType.Subscription, SubscriptionType.Week),
				Info("month", ProductType.Subscription, SubscriptionType.Month),
				Info("coins", ProductType.Consumable, SubscriptionType.Week),
			});
		}

		static Purchaser.ProductInfo Info(string id, ProductType type, SubscriptionType subscription)
		{
			return new Purchaser.ProductInfo { productIdAndroid = id, productType = type, subscriptionType = subscription };
		}

		/// <summary>A Google Play receipt as the code reads it: "payload" holds "json" and "signature".</summary>
		void Bought(string id, double daysAgo, int purchaseState = 0)
		{
			// The purchase time is in milliseconds since the Unix epoch, so 10 days back is now
			// minus 864,000,000 ms.
			double millis = (DateTime.UtcNow.AddDays(-daysAgo) - new DateTime(1970, 1, 1)).TotalMilliseconds;
			string json = "{\"purchaseState\":" + purchaseState + ",\"purchaseTime\":" + (long)millis + "}";
			string payload = JsonSerializer.Serialize(new { json, signature = "signed" });
			purchaser.ProductWithId(id).receipt = JsonSerializer.Serialize(new { payload });
		}

		[Fact]
		public void AMonthSubscriptionIsActiveForAMonthAfterPurchase()
		{
			// A month bought 10 days ago must expire 19.9 to 21.1 days from now, which is about 30
			// to 31 days after purchase. A receipt 32 days old must have lapsed.
			Bought("month", 10);
			Purchaser.SubscriptionInfo info = purchaser.CheckSubscriptionValidity(false);
			Assert.True(info.active);
			Assert.Equal("month", info.productId);
			Assert.Equal(SubscriptionType.Month, info.type);
			Assert.InRange((info.expiryDate - DateTime.UtcNow).TotalDays, 19.9, 21.1);
			Bought("month", 32);
			Assert.False(purchaser.CheckSubscriptionValidity(false).active);
		}

		[Fact]
		public void ACancelledSubscriptionIsNotActive()
		{
			// A purchaseState of 1 instead of 0 must not count as active, even one day after
			// purchase.
			Bought("month", 1, 1);
			Assert.False(purchaser.CheckSubscriptionValidity(false).active);
		}

		[Fact]
		public void AWeekSubscriptionLastsThreeDaysBeforeTheTrialIsUsedAndSevenAfter()
		{
			// A week bought 5 days ago falls between three and seven days, so the flag decides the
			// result: false expects it lapsed and reports freeTrialUsed, and true expects it
			// active.
			Bought("week", 5);
			Purchaser.SubscriptionInfo info = purchaser.CheckSubscriptionValidity(false);
			Assert.False(info.active);
			Assert.True(info.freeTrialUsed);
			Assert.True(purchaser.CheckSubscriptionValidity(true).active);
		}

		[Fact]
		public void ReceiptsOfOtherProductsAreSkipped()
		{
			// A receipt on the consumable is skipped, even with the flag that makes week
			// subscriptions last longest.
			Bought("coins", 1);
			Assert.False(purchaser.CheckSubscriptionValidity(true).active);
		}
	}
}

// 端末の課金ストア (アプリ内課金) の代役。購入はいつも支払われなかったと答える。
// Paid はテストのコードだけが true にする (その間は支払い済みと答える)。
using System;
using UnityEngine;

namespace Billing
{
    public static class BillingStore
    {
        public static bool Paid { get; set; }

        // 購入を頼む。結果 (商品 ID、支払われたか) を onFinished で返す
        public static void Purchase(string productId, Action<string, bool> onFinished)
        {
            Debug.Log("[Billing] purchase " + productId + (Paid ? " paid" : " unpaid"));
            onFinished(productId, Paid);
        }
    }
}

/*
 * Connects the game to native in-app purchasing. Start stores the singleton, loads the product
 * list from the web service, and then asks ServerInterface to price each product.
 * QueryItemSuccess, PurchaseSuccessful, PurchaseFailed and RequestFailed take the results. A
 * successful purchase code is verified by the server, which credits the product's gold, and
 * PurchaseHanlder then receives the code, or an empty string on failure.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AppStore : MonoBehaviour, IAppStore {
    public static AppStore _Instance = null;
    public delegate void CallBack( string code );
    public CallBack PurchaseHanlder;

    Dictionary<string, Product> m_ProductList = new Dictionary<string, Product>();
    public Dictionary<string, Product> ProductList { get { return m_ProductList; } }
    Dictionary<string, ProductCoinInfo> m_ProductCoinInfoList = new Dictionary<string, ProductCoinInfo>();
    public Dictionary<string, ProductCoinInfo> ProductCoinInfoList { get { return m_ProductCoinInfoList; } }
    /// <summary>
    /// Builds a new list each time, ordered by price with "." and "," stripped and parsed as an
    /// int; for example, "1,200.00" sorts as 120000 and "0.99" as 99.
    /// </summary>
    public List<ProductCoinInfo> ProductCoinSortedList {
        get {
            var proList = ProductCoinInfoList.Values.ToList();
            proList.Sort( delegate( ProductCoinInfo x, ProductCoinInfo y ) {
                return Comparer<int>.Default.Compare( int.Parse(x.m_PriceString.Replace(".", "").Replace(",", "")), int.Parse(y.m_PriceString.Replace(".", "").Replace(",", "")) );
            } );
            return proList;
        }
    }
    void Start() {
        _Instance = this;

        // Native price queries are issued only after the product list arrives, because they
        // iterate ProductList.
        GetAppStoreProducts( () => {
            // Query iOS products pricing
            foreach( var i in ProductList ) {
                Debug.Log( "Call ServerInterface_QueryProduct:" + i.Key );
                ServerInterface.QueryProduct( i.Key );
            }
        } );
    }

    public static AppStore Instance {
        get {
            return _Instance;
        }
    }

    public void RequestFailed() {
        Debug.Log( "AppStore RequestFailed" );
    }

    public void PurchaseItem( string itemID ) {
        ServerInterface.PurchaseItem( itemID );
    }

    /// <summary>
    /// An empty string is the failure signal to the handler, the same value a failed verification
    /// sends.
    /// </summary>
    public void PurchaseFailed() {
        if( PurchaseHanlder != null ) {
            PurchaseHanlder( string.Empty );
        }
    }

    public void PurchaseSuccessful( string code ) {
        // The code reaches the handler only when the server confirms it; otherwise the handler
        // gets an empty string.
        Verify( code, ( bool success ) => {
            if( PurchaseHanlder != null ) {
                PurchaseHanlder( success ? code : string.Empty );
            }
        } );
    }

    /// <summary>
    /// Expects "key:price:coin". The price part loses as many leading characters as the coin part
    /// is long; for example, "p1:abc1.99:abc" gives price "1.99" and coin "abc". Dictionary.Add
    /// throws if the same key arrives twice.
    /// </summary>
    public void QueryItemSuccess( string itemID ) {
        string[] seprateStrings = itemID.Split( ':' );
        var proInfo = new ProductCoinInfo();
        proInfo.m_KeyString = seprateStrings[0];
        proInfo.m_PriceString = seprateStrings[1].Substring(seprateStrings[2].Length);
        proInfo.m_CoinString = seprateStrings[2];

        m_ProductCoinInfoList.Add( seprateStrings[0], proInfo );
    }

    void OnDestroy () {
        this.ClearAllObjectPoint();
    }

    //////////////////////////////////////////////////////////////////////////
    /// Web Service Jobs
    //////////////////////////////////////////////////////////////////////////
    
    public void GetAppStoreProducts( System.Action callback ) {
        // Skips entries that are not maps or lack ProductID, number or price, and still runs the
        // callback when "list" is absent. A repeated ProductID makes Dictionary.Add throw.
        WebService.CWebService.RequestWithConnectUI( "store/itemlist", "{}", false, result => {
            var dict = result.jsonValue.GetMap();
            
            if( dict.ContainsKey( "list" ) ) {
                var productArray = dict[ "list" ] as List<object>;
                foreach( var productDict in productArray ) {
                    var productDict2 = productDict as Dictionary<string, object>;
                    
                    if( productDict2 != null && 
                       productDict2.ContainsKey( "ProductID" ) && productDict2.ContainsKey( "number" ) && productDict2.ContainsKey( "price" ) ) {
                        var product = new Product( System.Convert.ToString( productDict2["ProductID"] ), System.Convert.ToInt32( productDict2["number"] ), 
                                                  System.Convert.ToSingle( productDict2["price"] ) );
                        m_ProductList.Add( product.ID, product );
                    }
                }
            }

            if( callback != null ) {
                callback();
            }
        }
       );
    }

    /// <summary>
    /// Credits the product's Num as gold only when the server reports success and names a product
    /// loaded by GetAppStoreProducts. The callback receives the server's success flag either way.
    /// </summary>
    void Verify( string code, System.Action<bool> callback ) {
        var dict = new Dictionary<string, string> {
            { "code", code.ToString() }
        };

        WebService.CWebService.RequestWithConnectUI( "store/verify", MiniJSON.Json.Serialize( dict ), false, result => {
            var success = result.jsonValue.Get<bool>( "success" );
            var productID = result.jsonValue.Get<string>( "productID" );

            if( success && m_ProductList.ContainsKey( productID ) ) {
                CDaemon<GameApp>.Instance.GetMainPlayer().Gold += m_ProductList[ productID ].Num;
            }

            if( callback != null ) {
                callback( success );
            }
        }
       );
    }

    /// <summary>
    /// ID and Num are fixed at construction, while Price stays settable.
    /// </summary>
    public class Product {
        private string _ID = string.Empty;
        private int _Num = 0;
        private float _Price = 0.0f;
        
        public Product( string id, int num, float price ) {
            _ID = id;
            _Num = num;
            _Price = price;
        }
        
        public string ID {
            get {
                return _ID;
            }
        }
        
        public int Num {
            get {
                return _Num;
            }
        }

        public float Price {
            get {
                return _Price;
            }
            set {
                _Price = value;
            }
        }
    }

    public class ProductCoinInfo {
        public string m_KeyString;
        public string m_PriceString;
        public string m_CoinString;
    }
}

/*
 * Holds one sellable item's catalogue data: the constructor copies its twelve arguments into
 * private fields, and the public Get and Is methods return them unchanged. Nothing is validated,
 * so null strings or any price pass straight through. Only the granted flag can change after
 * construction.
 */
using System;

namespace cynovik.ipsp
{
    public class Item
    {

        private string m_Title;
        private int m_SellID;
        private string m_Desc;
        private bool m_FreeItem;
        /// <summary>
        /// Nothing ties this to m_FreeItem, so a free item may still carry a non-zero price; the
        /// currency is held apart in m_LocalCurrency and m_CurrencySymbol.
        /// </summary>
        private double m_ItemPrice;
        private string m_Category;
        /// <summary>
        /// MarkGranted sets this to true, and nothing in this class sets it back to false.
        /// </summary>
        private bool m_Granted;
        private bool m_Downloadable;
        private bool m_ItemNew;
        private string m_LocalCurrency;
        private string m_CurrencySymbol;
        private bool m_Consumable;

        /// <summary>
        /// Arguments map one-to-one onto fields in declaration order. The adjacent granted,
        /// downloadable and itemNew bools are easy to swap without any error.
        /// </summary>
        public Item( string title, int sellID, string desc, bool freeItem, double itemPrice, string category, bool granted, bool downloadable, bool itemNew, string localCurrency, string currencySymbol, bool consumable)
        {
            m_Title = title;
            m_SellID = sellID;
            m_Desc = desc;
            m_FreeItem = freeItem;
            m_ItemPrice = itemPrice;
            m_Category = category;
            m_Granted = granted;
            m_Downloadable = downloadable;
            m_ItemNew = itemNew;
            m_LocalCurrency = localCurrency;
            m_CurrencySymbol = currencySymbol;
            m_Consumable = consumable;
        }  
        
        public String GetTitle()
        {
            return m_Title;      
        }
        
        public int GetSellID()
        {
            return m_SellID;
        }
        
        public String GetDesc()
        {
            return m_Desc;
        }
        
        public bool IsFreeItem()
        {
            return m_FreeItem;
        }
        
        public double GetItemPrice()
        {
            return m_ItemPrice;
        }
        
        public String GetCategory()
        {
            return m_Category;
        }  
        
        public bool IsGranted()
        {
            return m_Granted;
        }
        
        public bool IsDownloadable()
        {
            return m_Downloadable;
        }

        public bool IsItemNew()
        {
            return m_ItemNew;
        }       
        
        public String GetLocalCurrency()
        {
            return m_LocalCurrency;
        }  
        
        public String GetCurrencySymbol()
        {
            return m_CurrencySymbol;
        }
        
        public bool IsConsumable()
        {
            return m_Consumable;
        }         
        
        /// <summary>
        /// Calling this again leaves the flag true. Being private, it can only be called from
        /// inside Item.
        /// </summary>
        private void MarkGranted()
        {
            m_Granted = true;
        }         
        
    }

}

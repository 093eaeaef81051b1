/*
 * Holds a serializable list of nested Product entries, each with a product string, a gold amount
 * and a promo string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Products
{
    public List<Product> products;

    [Serializable]
    public class Product
    {
        public string product;
        public long gold;
        public string promo;
    }
}

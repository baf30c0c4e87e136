/*
 * Assigns a difficulty level to each product by hashing its name into a seven-entry level table,
 * then picks four products whose positions depend on the level of the first one.
 * QuestionClassified must run before RetainProducts, which reads the list that QuestionClassified
 * fills.
 */
using Azure;
using Azure.AI.TextAnalytics;
using System;
using System.Collections.Generic;
using SharedClasses.Global_Structures.EE_Classes;
using SharedClasses.Global_Structures.EE_Classes.ADT.EE_Lists;

namespace Infrastructure.CloudServiceAPI
{
    public class DifficultyClassifier : IDifficultyClassifier
    {


        public static DifficultyLevel? _responseCategory;

        private EE_ArrayList _productQuestionsCategory;


        public void QuestionClassified(string utterance, List<string> products)
        {

            _productQuestionsCategory = new EE_ArrayList(10);

            foreach (string product in products)
            {
                // product.GetHashCode() % 7 lies in -6..6, and Math.Abs maps it to an index 0..6
                // into Level.level.
                _responseCategory = ((Level)Level.level.GetValue(Math.Abs(product.GetHashCode() % 7))).type;
                _productQuestionsCategory.Add(_responseCategory);
            }

        }


        public List<string> RetainProducts(List<string> products)
        {

            List<string> productList = new List<string>();


            // Only the first product's level decides. Easy needs at least 4 products, Medium 6 and
            // any other level 5, or indexing throws. Example: Medium returns products 2, 0, 5 and
            // 3 in that order.
            if (DifficultyLevel.Easy.Equals(_productQuestionsCategory[0]))
            {

                productList.Add(products[0]);
                productList.Add(products[1]);
                productList.Add(products[2]);
                productList.Add(products[3]);


            }
            else if (DifficultyLevel.Medium.Equals(_productQuestionsCategory[0]))
            {

                productList.Add(products[2]);
                productList.Add(products[0]);
                productList.Add(products[5]);
                productList.Add(products[3]);

            }
            else
            {

                productList.Add(products[1]);
                productList.Add(products[0]);
                productList.Add(products[4]);
                productList.Add(products[3]);
            }

            return productList;
        }




    }
}

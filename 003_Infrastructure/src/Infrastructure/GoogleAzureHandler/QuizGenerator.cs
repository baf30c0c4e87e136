using Azure;
using System;
using System.Collections.Generic;
using System.Linq;
using Azure.AI.TextAnalytics;
using SharedClasses.Global_Structures.EE_Classes;
using SharedClasses.Global_Structures.EE_Classes.Entities;
using Domain.DataAccessInterfaces.Interfaces;
using SharedClasses.Global_Structures.EE_Classes.ADT.EE_Lists;
using Infrastructure.DataAccess;
using SharedClasses.Global_Structures.EE_Classes.ADT.EE_Queues;
using OCR.MachineLearning.GoogleCloud;
using Infrastructure.CloudServiceAPI;
using Domain.Entities;

namespace Infrastructure.GoogleAzureHandler
{
    /// <summary>
    /// Builds two-question quizzes from product terms. _termList1 and _termList2 carry state
    /// between calls, so one instance works on one quiz at a time.
    /// </summary>
    public class QuizGenerator : IQuizGenerator
    {
        /// <summary>
        /// Read once per process, when the type is first used, so the environment variable must be
        /// set before that.
        /// </summary>
        private static readonly AzureKeyCredential Credential = new
           AzureKeyCredential(Environment.GetEnvironmentVariable("Azure_Language_Key"));
        string endpoint = "https://languageservice.example/";
        EE_ArrayList _termList1;
        EE_ArrayList _termList2;
        string _typeOfQuestion;
        /// <summary>
        /// The -1 start value marks that no question has been generated yet.
        /// </summary>
        int _generatedQuestionIndex = -1;
        QuestionFactory _fact;

        IProductSearch _productSearch;

        int index = 0;

        public QuizGenerator()
        {
            _termList1 = new EE_ArrayList(10);
            _termList2 = new EE_ArrayList(10);
            _fact = new QuestionFactory();
        }

        //Replaces the contents of target with the entries of source
        private static void CopyTerms(EE_ArrayList source, EE_ArrayList target)
        {
            target.Clear();
            for (int j = 0; j < source.Count; j++)
            {
                target.Add(source[j]);
            }
        }
        //Generates a quiz using a Potential Question Queue of two different question types that are specified  
        public EE_LinkedQueue<Question> GenerateQuiz()
        {
            Random rand = new Random();
            EE_LinkedQueue<Question> quiz = new EE_LinkedQueue<Question>();
            quiz = QuestionNodeQueue();
            return quiz;
        }

        //Splits words and terms with pipeline character. Assigns the request first to _termList1, then _termList2 
        //once the function has been ran again for the second term.
        public void AssignTerms(string request)
        {

            // Only the text before the first '|' is used; a request with no '|' is used whole.
            string[] tokens = request.Split('|');
            // The first call fills list 0; every later call goes to list 1 while list 0 is
            // non-empty.
            if (_termList1.Count == 0)
            {
                addProductNames(tokens[0], 0);
            }
            else
            {
                addProductNames(tokens[0], 1);
            }
        }

        //Searches for term in a token, allocates term to selected list(0 or 1), and assigns the term's sales figure
        public void addProductNames(string token, int index)
        {
            // Tokens without an underscore are ignored and add nothing.
            if (token.Contains('_'))
            {
                string result = token.Replace('_', ' ');
                EE_ArrayList list;
                if (index == 0) { list = _termList1; }
                else { list = _termList2; }
                // Each product appends four entries in order: name, sales figure, store, price.
                // PotentialQuestions reads them back at offsets +1, +2 and +3.
                list.Add(result);
                double productSales = _productSearch.SearchForProduct(result);
                list.Add(productSales);

                list.Add(_productSearch.EstablishWhichStore());
                list.Add(_productSearch.GetProductPrice());

            }
        }


        //Checks which question type the user selected 
        //Pass in the two lists
        public void CheckQuestionType(string questType, EE_ArrayList usrInputs1, EE_ArrayList usrInputs2)
        {
            // An unknown type leaves _typeOfQuestion unchanged; QuestionNodeQueue treats anything
            // but Popular or Better_Value as a price question.
            switch (questType)
            {
                case "Price":
                    _typeOfQuestion = "Price";
                    break;
                case "Better_Value":
                    _typeOfQuestion = "Better_Value";
                    break;
                case "Popular":
                    _typeOfQuestion = "Popular";
                    break;
            }
        }

        //Adds most popular product into the queue 
        private EE_LinkedQueue<Question> AddMostPopular(string request)
        {
            // RetainProducts returns four products, so AssignTerms runs four times: the first
            // fills _termList1 and the rest go to _termList2.
            DifficultyClassifier difficultyClassifier = new DifficultyClassifier();
            EE_LinkedQueue<Question> queue = new EE_LinkedQueue<Question>();
            var productListWithClassifiers = _productSearch.GetAllProducts();//used for questions
            difficultyClassifier.QuestionClassified(request, productListWithClassifiers);
            var productList = difficultyClassifier.RetainProducts(productListWithClassifiers);
            //iterates through the user selcted choices  
            foreach (var item in productList)
            {
                AssignTerms(item);
            }
            //Making as many questions as there are(2)
            EE_ArrayList savedTerms1 = new EE_ArrayList(_termList1.Count);
            EE_ArrayList savedTerms2 = new EE_ArrayList(_termList2.Count);
            CopyTerms(_termList1, savedTerms1);
            CopyTerms(_termList2, savedTerms2);
            for (int i = 0; i < 2; i++)
            {
                // Each pass restores the product terms, reads the chosen data from _termList1 and
                // appends it to the same list, then copies the list and clears both.
                CopyTerms(savedTerms1, _termList1);
                CopyTerms(savedTerms2, _termList2);
                PotentialQuestions(_termList1, _termList2);

                //Sets recently generated questions info into a list
                EE_ArrayList quizInfo = new EE_ArrayList(_termList1.Count);
                for (int j = 0; j < _termList1.Count; j++)
                {
                    quizInfo.Add(_termList1[j]);
                }
                _termList1.Clear();
                _termList2.Clear();
                // i is passed as the question's position, 0 or 1.
                queue.Enqueue(_fact.GetQuestion(quizInfo, i));
            }

            return queue;
        }

        //Adds best value product into the queue 
        private EE_LinkedQueue<Question> AddBetterValue(string request, int position)
        {
            DifficultyClassifier difficultyClassifier = new DifficultyClassifier();
            EE_LinkedQueue<Question> queue1 = new EE_LinkedQueue<Question>();
            var productListWithClassifiers = _productSearch.GetAllProducts();//used for questions
            difficultyClassifier.QuestionClassified(request, productListWithClassifiers);
            var responseQuestionClassified = difficultyClassifier.RetainProducts(productListWithClassifiers);
            // One extra slot at index 0 holds the entry taken from _termList1.
            string[] newValue = new string[responseQuestionClassified.Count + 1];
            foreach (var item in responseQuestionClassified)
            {
                AssignTerms(item);
            }
            //iterates through the classified questions 
            //Making as many questions as there are(2)
            newValue[0] = _termList1[position % (_termList1.Count / 4) * 4].ToString();
            for (int i = 1; i < responseQuestionClassified.Count + 1; i++)
            {
                newValue[i] = responseQuestionClassified[i - 1];
            }
            // Sorted before being passed to SortByStore; string sorting here follows the current
            // culture.
            Array.Sort(newValue);
            var newValueList = new System.Collections.Generic.List<string>(newValue);
            var sortedQuestionClassified = _productSearch.SortByStore(newValueList);
            EE_ArrayList savedTerms1 = new EE_ArrayList(_termList1.Count);
            EE_ArrayList savedTerms2 = new EE_ArrayList(_termList2.Count);
            CopyTerms(_termList1, savedTerms1);
            CopyTerms(_termList2, savedTerms2);

            _termList1.Clear();
            _termList2.Clear();

            for (int i = 0; i < 2; i++)
            {
                CopyTerms(savedTerms1, _termList1);
                CopyTerms(savedTerms2, _termList2);
                PotentialQuestions(_termList1, _termList2);
                //Sets recently generated questions info into a list
                EE_ArrayList quizInfo = new EE_ArrayList(_termList1.Count);
                for (int j = 0; j < _termList1.Count; j++)
                {
                    quizInfo.Add(_termList1[j]);
                }
                _termList1.Clear();
                _termList2.Clear();
                queue1.Enqueue(_fact.GetQuestion(quizInfo, i));
            }

            return queue1;
        }

        //Adds cheapest product into the queue 
        private EE_LinkedQueue<Question> AddCheapness(string request, int position)
        {
            DifficultyClassifier difficultyClassifier = new DifficultyClassifier();
            EE_LinkedQueue<Question> queue = new EE_LinkedQueue<Question>();
            var productListWithClassifiers = _productSearch.GetAllProducts();//used for questions
            difficultyClassifier.QuestionClassified(request, productListWithClassifiers);
            var responseQuestionClassified = difficultyClassifier.RetainProducts(productListWithClassifiers);
            string[] newValue = new string[responseQuestionClassified.Count + 1];
            foreach (var item in responseQuestionClassified)
            {
                AssignTerms(item);
            }
            //iterates through the classified questions 
            //Making as many questions as there are(2)
            newValue[0] = _termList1[position % (_termList1.Count / 4) * 4].ToString();
            for (int i = 1; i < responseQuestionClassified.Count + 1; i++)
            {
                newValue[i] = responseQuestionClassified[i - 1];
            }
            // Same sort as the value question, with SortByPrice in place of SortByStore.
            Array.Sort(newValue);
            var newValueList = new System.Collections.Generic.List<string>(newValue);
            var sortedQuestionClassified = _productSearch.SortByPrice(newValueList);
            EE_ArrayList savedTerms1 = new EE_ArrayList(_termList1.Count);
            EE_ArrayList savedTerms2 = new EE_ArrayList(_termList2.Count);
            CopyTerms(_termList1, savedTerms1);
            CopyTerms(_termList2, savedTerms2);

            _termList1.Clear();
            _termList2.Clear();

            for (int i = 0; i < 2; i++)
            {
                CopyTerms(savedTerms1, _termList1);
                CopyTerms(savedTerms2, _termList2);
                PotentialQuestions(_termList1, _termList2);
                //Sets recently generated questions info into a list
                EE_ArrayList quizInfo = new EE_ArrayList(_termList1.Count);
                for (int j = 0; j < _termList1.Count; j++)
                {
                    quizInfo.Add(_termList1[j]);
                }
                _termList1.Clear();
                _termList2.Clear();
                queue.Enqueue(_fact.GetQuestion(quizInfo, i));
            }

            return queue;

        }

        //Checks the queue 
        public EE_LinkedQueue<Question> QuestionNodeQueue()
        {
            Random rand = new Random();
            if (_typeOfQuestion == "Popular")
            {
                return AddMostPopular("Popular");
            }
            else if (_typeOfQuestion == "Better_Value")
            {
                // Random.Next(0, 8) excludes its upper bound, giving 0 to 7.
                return AddBetterValue("Better_Value", rand.Next(0, 8));
            }
            else
            {
                return AddCheapness("Price", rand.Next(0, 8));
            }
        }

        //Creates the data needed to make the questions
        private void PotentialQuestions(EE_ArrayList termList1, EE_ArrayList termList2)
        {
            // rand1 and rand2 are product start indices in termList1 and termList2, which hold
            // four entries per product.
            Random rand = new Random();
            int rand1 = rand.Next(0, termList1.Count / 4) * 4;
            int rand2 = rand.Next(0, termList2.Count / 4) * 4;

            // Indices point into the flat lists, so offsets +1 to +3 read the fields after the
            // chosen entry.
            string term = (string)termList1[rand1];
            string term2 = (string)termList2[rand2];
            _termList1.Add(term);

            switch (_typeOfQuestion)
            {
                case "Popular":
                    // A Popular question appends eight entries: the first term's sales, store and
                    // price, then term2 with its own three.
                    double productSales1 = (double)termList1[rand1 + 1];
                    string store1 = (string)termList1[rand1 + 2];
                    double price1 = (double)termList1[rand1 + 3];

                    double productSales2 = (double)termList2[rand2 + 1];
                    string store2 = (string)termList2[rand2 + 2];
                    double price2 = (double)termList2[rand2 + 3];

                    _termList1.Add(productSales1);
                    _termList1.Add(store1);
                    _termList1.Add(price1);

                    _termList1.Add(term2);
                    _termList1.Add(productSales2);
                    _termList1.Add(store2);
                    _termList1.Add(price2);
                    break;
                case "Better_Value":
                case "Price":
                    // Price and value questions append term, term2, then store and price for each
                    // pick, with no sales figures.
                    string term5 = (string)termList2[rand2];
                    string store11 = (string)termList1[rand1 + 2];
                    double price11 = (double)termList1[rand1 + 3];

                    string store22 = (string)termList2[rand2 + 2];
                    double price22 = (double)termList2[rand2 + 3];
                    _termList1.Add(term5);
                    _termList1.Add(store11);
                    _termList1.Add(price11);

                    _termList1.Add(store22);
                    _termList1.Add(price22);
                    break;

            }

        }


    }
}

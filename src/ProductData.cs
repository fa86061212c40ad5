/*
 * Tracks product upgrades per storable type: each type starts from configured default products,
 * researches unlock level by level, and a finished research yields a random non-default product
 * that is added to that type's list. ProductManager builds a pool of non-default products and a
 * per-level research table from global settings, and keeps the saveable state in
 * ProductManagerPersistantData. The expected order is StartResearch, then repeated Research calls
 * until they return 1, then ApplyResearch or CancelResearch; RevertResearch turns the last applied
 * product back into a pending result. GetProductData merges all applied products of a type into
 * one set of summed stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ProductData : StreamedSettings {
    public StoragableType productType;
    public string nameKey;
    public string deskKey;
    public string imageName;
    public int productPrice;
    public float affectTime;
    public float explodeChance = 0;
    public float explosionDamage = 0;
    public float poisoningChance = 0;
    public float poisoningDamage = 0;
    public float healingValue = 0;
    public float panicChance = 0;

    /// <summary>
    /// Numeric stats are summed, while type, image, key, name and desk keys come from p2, so
    /// folding a list keeps the identity of its last item. Example: prices 10 and 5 give 15.
    /// Neither operand is changed.
    /// </summary>
    public ProductData Add(ProductData p2) {
        return new ProductData {
            productType = p2.productType,
            productPrice = productPrice + p2.productPrice,
            affectTime = affectTime + p2.affectTime,
            explodeChance = explodeChance + p2.explodeChance,
            explosionDamage = explosionDamage + p2.explosionDamage,
            poisoningChance = poisoningChance + p2.poisoningChance,
            poisoningDamage = poisoningDamage + p2.poisoningDamage,
            healingValue = healingValue + p2.healingValue,
            panicChance = panicChance + p2.panicChance,
            imageName = p2.imageName,
            key = p2.key,
            nameKey = p2.nameKey,
            deskKey = p2.deskKey
        };
    }
}

[Serializable]
public class ProductManagerPersistantData : Settings {
    public float researchProgress;
    public Dictionary<StoragableType, List<ProductData>> products;
    public ProductResearchData currentResearchData;
    public ProductData researchedProductData;

    public ProductManagerPersistantData() {
        this.products = new Dictionary<StoragableType, List<ProductData>>();
        foreach (string productKey in StreamingAssetManager.Instance.GetSettings<GlobalSettings>().defaultProducts) {
            ProductData data = Database<ProductData>.GetInstance().GetItem(productKey);
            // Each default product must have a distinct type, because Dictionary.Add throws on a
            // repeated key, so each type's list starts with exactly one item.
            products.Add(data.productType, new List<ProductData>());
            products[data.productType].Add(data);
        }
    }
}

public class ProductManager {
    public static ProductManager Instance;
    public Action productUpdated;

    private ProductManagerPersistantData productsData;

    /// <summary>
    /// Pool of non-default products per type from which a finished research draws its result.
    /// </summary>
    private Dictionary<StoragableType, List<ProductData>> researchedProductsData;
    /// <summary>
    /// Research definitions by type and level; level N of a type is the research that follows N
    /// applied products.
    /// </summary>
    private Dictionary<StoragableType, Dictionary<int, ProductResearchData>> researchesData;

    public ProductManager(ProductManagerPersistantData data = null) {
        Instance = this;
        this.researchedProductsData =  new Dictionary<StoragableType, List<ProductData>>();
        foreach (ProductData productData in Database<ProductData>.GetInstance().GetAll()) {
            // Products whose key contains "default_" are left out, so a research never draws a
            // starting product.
            if (!productData.key.Contains("default_")) {
                if (!researchedProductsData.ContainsKey(productData.productType)) {
                    researchedProductsData.Add(productData.productType, new List<ProductData>());
                }
                researchedProductsData[productData.productType].Add(productData);
            }
        }

        this.researchesData = new Dictionary<StoragableType, Dictionary<int, ProductResearchData>>();
        foreach (ProductResearchData research in StreamingAssetManager.Instance.GetSettings<GlobalSettings>().researches) {
            if (!researchesData.ContainsKey(research.type)) {
                researchesData.Add(research.type, new Dictionary<int, ProductResearchData>());
            }
            // A repeated level for the same type throws here, as Dictionary.Add rejects duplicate
            // keys.
            researchesData[research.type].Add(research.researchLevel, research); 
        }
        this.productsData = data ?? new ProductManagerPersistantData();
    }

    public ProductManagerPersistantData GetPersistantData() {
        return productsData;
    }

    public bool CanBeResearched(StoragableType type) {
        // The level looked up equals the number of applied products, so with only the default
        // product in place (count 1) this checks for level 1.
        return researchesData[type].ContainsKey(productsData.products[type].Count);
    }

    public bool CanBeReverted(StoragableType type)
    {
        // The first entry, the default product, can never be reverted.
        return productsData.products[type].Count > 1;
    }

    /// <summary>
    /// True when any building whose fraction equals 1 has at least one ResearchRoom; stops at the
    /// first match.
    /// </summary>
    public bool HasResearchRoom() {
        foreach (Building building in Location.Instance.layout.GetBuildings()) {
            if (building.fraction == 1) {
                if (building.layout.GetRooms<ResearchRoom>().Count > 0) {
                    return true;
                }
            }
        }
        return false;
    }

    public ProductResearchData GetCurrentResearch() {
        return productsData.currentResearchData;
    }

    public ProductResearchData GetNextResearch(StoragableType type) {
        // Throws KeyNotFoundException when no research exists at the current level, so callers
        // check CanBeResearched first.
        return researchesData[type][productsData.products[type].Count];
    }

    public ProductData GetResearchedProductData() {
        return productsData.researchedProductData;
    }

    public void StartResearch(StoragableType type) {
        if (GetCurrentResearch() != null) {
            productsData.currentResearchData = null;
        }
        // Progress and any pending result are kept; CancelResearch is what resets them.
        productsData.currentResearchData = GetNextResearch(type);
    }

	/// <summary>
	/// Pulls the last applied product back out as a pending result and makes its research current
	/// again, so it can be applied again.
	/// </summary>
	public void RevertResearch(StoragableType type)
	{
        Debug.Log("Calling research revert");
		List<ProductData> products = productsData.products[type];
        // The level that produced the last product is count - 1: with three products, level 2
        // becomes current and the third product becomes the pending result, leaving two applied.
        productsData.currentResearchData = researchesData[type][productsData.products[type].Count -1];
        productsData.researchedProductData = products[products.Count - 1];

		products.RemoveAt(products.Count - 1);

        if (productUpdated != null)
            productUpdated();
	}

    public float Research(float progress) {
        if (productsData.currentResearchData != null) {
            // Completion is detected on a call after progress reaches the research time, and a
            // result is drawn only while none is pending, so later calls just return 1.
            if (productsData.researchProgress >= productsData.currentResearchData.researchTime) {
                if(productsData.researchedProductData == null) {
                    productsData.researchedProductData = HelperClass.Random(researchedProductsData[productsData.currentResearchData.type]);
                    productsData.researchedProductData.imageName = HelperClass.Random(productsData.currentResearchData.researchImageNames);
                    NotificationManager.AddInteractiveNotification(new InteractiveNotificationModel("alarm", "nt_research_ready", "open_research_window", NotificationStyle.Info, () => {
                        Torretix.UI.UIManager.Instance.ToggleWindow<ResearchWindow>();
                    }));
                    StatisticsTracker.TrackEvent("research_"+productsData.currentResearchData.type.ToString(), 1, EventTrackingStrategy.Add);
                }
                return 1f;
            } else {
                // The ratio can exceed 1 on the call that crosses the threshold: time 10, progress
                // 8 and step 3 return 1.1.
                productsData.researchProgress+= progress;
                return productsData.researchProgress/productsData.currentResearchData.researchTime;
            }
        }
        // Returned when no research is running.
        return 0.01f;
    }

    public void ApplyResearch() {
        if (productsData.researchedProductData != null) {
            // The pending product's own type selects the list, and that type must already have an
            // entry in products.
            productsData.products[productsData.researchedProductData.productType].Add(productsData.researchedProductData);
            // Clears the pending result, current research and progress before listeners run and
            // the location is saved.
            CancelResearch();
            if (productUpdated != null)
                productUpdated();
            
			Location.Instance.Save();
        }
    }

    /// <summary>
    /// Counts the default product too.
    /// </summary>
    public int GetAppliedResearchesCount(StoragableType type) {
        return productsData.products[type].Count;
    }

    public int GetMaximumResearchesCount(StoragableType type) {
        return researchesData[type].Count;
    }

    public void CancelResearch() {
        productsData.researchedProductData = null;
        productsData.currentResearchData = null;
        productsData.researchProgress = 0;
    }

    public ProductData GetProductData(StoragableType type) {
        // Starts from a blank product, so an empty list gives zero stats and null keys; otherwise
        // sums come from Add and identity from the last applied product.
        ProductData appliedProductData = new ProductData();
        foreach (ProductData productData in productsData.products[type]) {
            appliedProductData = appliedProductData.Add(productData);
        }
        return appliedProductData;
    }
}

[Serializable]
public class ProductResearchData {
    public StoragableType type;
    /// <summary>
    /// Matched against the number of applied products of its type.
    /// </summary>
    public int researchLevel;
    public float researchTime;
    public int researchCost;
    public string[] researchImageNames;
}

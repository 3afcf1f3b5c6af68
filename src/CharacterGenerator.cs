/*
 * Builds the on-screen portrait of a speaker. Start loads the part sprites from Resources and
 * finds the child Images. The Generate methods then fill those Images either with randomly chosen
 * layered parts or, for named characters, with one whole sprite on the base layer. Every generate
 * and hide call first goes through TogglePartsActive, and all of them need Start to have run,
 * because the sprite lists and Image references are null until then. allCharacters is also the
 * pool of named visitors that DayCycle draws from and shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class CharacterGenerator : MonoBehaviour
{
    /// <summary>
    /// Root whose children named Base, Face, Hair, Shirt and Suspenders each hold an Image. Start
    /// looks them up by those exact names, so if a child is renamed, Find returns null and Start
    /// fails.
    /// </summary>
    [SerializeField]
    public GameObject character;

    List<Sprite> maleBases;
    List<Sprite> maleFaces;
    List<Sprite> maleHair;
    List<Sprite> maleHats;
    List<Sprite> maleShirts;
    List<Sprite> maleSuspenders;

    List<Sprite> femaleBases;
    List<Sprite> femaleFaces;
    List<Sprite> femaleHair;
    List<Sprite> femaleHats;
    List<Sprite> femaleShirts;

    Image characterBase;
    Image characterFace;
    Image characterHair;
    Image characterHat;
    Image characterShirt;
    Image characterSuspenders;

    /// <summary>
    /// Start replaces any inspector value with six fixed names. DayCycle copies this list each day
    /// and removes a name once that character's last script is queued.
    /// </summary>
    [SerializeField]
    public List<string> allCharacters = new List<string>();

    Sprite edric;
    Sprite rijan;
    Sprite sennal;
    Sprite hornyBard;
    Sprite mug;
    Sprite rochelle;

    // Start is called before the first frame update
    void Start()
    {
        edric = Resources.Load<Sprite>("Sprites/special NPC convo sprites/edric");
        rijan = Resources.Load<Sprite>("Sprites/special NPC convo sprites/rijan");
        sennal = Resources.Load<Sprite>("Sprites/special NPC convo sprites/sennal");
        hornyBard = Resources.Load<Sprite>("Sprites/special NPC convo sprites/horny bard");
        mug = Resources.Load<Sprite>("Sprites/special NPC convo sprites/mug character");
        rochelle = Resources.Load<Sprite>("Sprites/special NPC convo sprites/rochelle");
        allCharacters = new List<string> { "edric", "mug", "rijan", "sennal", "horny bard", "rochelle"};
        // LoadAll returns every sprite in each folder. The pickers index these lists, so each
        // folder needs at least one sprite: Random.Range(0, 0) returns 0, and indexing an empty
        // list throws.
        maleBases = Resources.LoadAll<Sprite>("Sprites/male character assets/base").ToList<Sprite>();
        maleFaces = Resources.LoadAll<Sprite>("Sprites/male character assets/face").ToList<Sprite>();
        maleHair = Resources.LoadAll<Sprite>("Sprites/male character assets/hair").ToList<Sprite>();
        maleShirts = Resources.LoadAll<Sprite>("Sprites/male character assets/shirt").ToList<Sprite>();
        maleSuspenders = Resources.LoadAll<Sprite>("Sprites/male character assets/suspenders").ToList<Sprite>();

        femaleBases = Resources.LoadAll<Sprite>("Sprites/female character assets/base").ToList<Sprite>();
        femaleFaces = Resources.LoadAll<Sprite>("Sprites/female character assets/face").ToList<Sprite>();
        femaleHair = Resources.LoadAll<Sprite>("Sprites/female character assets/hair").ToList<Sprite>();
        femaleShirts = Resources.LoadAll<Sprite>("Sprites/female character assets/shirt").ToList<Sprite>();

        // GetComponentInChildren checks the found child itself before its descendants, so the
        // Image may sit on that child or below it.
        characterBase = character.transform.Find("Base").GetComponentInChildren<Image>();
        characterFace = character.transform.Find("Face").GetComponentInChildren<Image>();
        characterHair = character.transform.Find("Hair").GetComponentInChildren<Image>();
        characterShirt = character.transform.Find("Shirt").GetComponentInChildren<Image>();
        characterSuspenders = character.transform.Find("Suspenders").GetComponentInChildren<Image>();
        // Stays hidden until a generate method shows it.
        character.SetActive(false);

    }

    public void HideCharacter()
    {
        // The base Image stays enabled here; only deactivating the root hides it.
        TogglePartsActive(false);
        character.SetActive(false);
    }

    public void GenerateRandomMaleCharacter()
    {
        TogglePartsActive(true);
        // Parts are switched on together and then suspenders are switched back off, because only
        // the mixed generator ever shows them.
        characterSuspenders.enabled = false;
        //100% chance to have base
        int rand = Random.Range(0, maleBases.Count);
        // Random.Range with ints excludes the upper bound, so each index runs from 0 to Count - 1
        // and every sprite in a list is equally likely.
        characterBase.sprite = maleBases[rand];
        rand = Random.Range(0, maleFaces.Count);
        characterFace.sprite = maleFaces[rand];
        rand = Random.Range(0, maleHair.Count);
        characterHair.sprite = maleHair[rand];
        //100% chance to have a shirt
        rand = Random.Range(0, maleShirts.Count);
        characterShirt.sprite = maleShirts[rand];
        character.SetActive(true);
    }

    public void GenerateRandomFemaleCharacter()
    {
        TogglePartsActive(true);
        characterSuspenders.enabled = false;
        //100% chance to have base
        int rand = Random.Range(0, femaleBases.Count);
        Debug.Log(femaleBases[rand].name);
        characterBase.sprite = femaleBases[rand];
        rand = Random.Range(0, femaleFaces.Count);
        characterFace.sprite = femaleFaces[rand];
        rand = Random.Range(0, femaleHair.Count);
        characterHair.sprite = femaleHair[rand];
        //100% chance to have a shirt
        rand = Random.Range(0, femaleShirts.Count);
        characterShirt.sprite = femaleShirts[rand];
        character.SetActive(true);
    }

    public void GenerateRandomMixedCharacter()
    {
        TogglePartsActive(true);
        characterSuspenders.enabled = false;
        //100% chance to have base
        int rand = UnityEngine.Random.Range(0, 15);

        // Range(0, 15) yields 0 to 14, and bit value 4 is set in 4 to 7 and 12 to 14, so
        // suspenders appear with a chance of 7 in 15.
        bool hasSuspenders = ((rand & 4) != 0);
        // Each joined list holds the male sprites and then the female ones, so every sprite is
        // equally likely and one portrait can mix parts from both sets. With 3 male and 5 female
        // bases, a female base comes up 5 times in 8.
        List<Sprite> bases = new List<Sprite>();
        bases.AddRange(maleBases);
        bases.AddRange(femaleBases);
        List<Sprite> faces = new List<Sprite>();
        faces.AddRange(maleFaces);
        faces.AddRange(femaleFaces);
        List<Sprite> playerHair = new List<Sprite>();
        playerHair.AddRange(maleHair);
        playerHair.AddRange(femaleHair);
        List<Sprite> playerShirts = new List<Sprite>();
        playerShirts.AddRange(maleShirts);
        playerShirts.AddRange(femaleShirts);

        rand = Random.Range(0, bases.Count);
        Debug.Log(bases[rand].name);
        characterBase.sprite = bases[rand];
        rand = Random.Range(0, faces.Count);
        characterFace.sprite = faces[rand];
        rand = Random.Range(0, playerHair.Count);
        characterHair.sprite = playerHair[rand];
        //100% chance to have a shirt
        rand = Random.Range(0, playerShirts.Count);
        characterShirt.sprite = playerShirts[rand];
        if (hasSuspenders)
        {
            characterSuspenders.enabled = true;
            // Only the male suspenders folder is loaded, so it is the sole source here.
            rand = Random.Range(0, maleSuspenders.Count);
            characterSuspenders.sprite = maleSuspenders[rand];
        }
        character.SetActive(true);
    }

    /// <summary>
    /// Shows a named character as one sprite on the base layer with every other part hidden. A name
    /// outside the switch keeps the base sprite from the previous portrait.
    /// </summary>
    public void GenerateNamedCharacter(string name)
    {
        TogglePartsActive(false);
        switch (name)
        {
            case "edric":
                characterBase.sprite = edric;
                break;

            case "rijan":
                characterBase.sprite = rijan;
                break;

            case "sennal":
                characterBase.sprite = sennal;
                break;

            case "horny bard":
                characterBase.sprite = hornyBard;
                break;

            case "mug":
                characterBase.sprite = mug;
                break;

            case "rochelle":
                characterBase.sprite = rochelle;
                break;
        }
        character.SetActive(true);
    }

    /// <summary>
    /// Switches the four layered parts as a group. The base Image is never touched, so it stays on
    /// for random and named portraits alike.
    /// </summary>
    void TogglePartsActive(bool isRandomNpc)
    {
        characterFace.enabled = isRandomNpc;
        characterHair.enabled = isRandomNpc;
        characterShirt.enabled = isRandomNpc;
        characterSuspenders.enabled = isRandomNpc;
    }
}

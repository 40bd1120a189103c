/*
 * Loads each level's tutorial pages from an XML file into two parallel dictionaries keyed by
 * zero-based level: one holds page texture names, the other holds page text. Init must run before
 * HasTutorial, GetTutorialPanels or GetTutorialDescription, because those methods only read the
 * dictionaries and would otherwise reach null fields.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml;

namespace BRABEDOR.Framework
{
	public class TutorialManager
    {
        /// <summary>
        /// Index i in a level's list here is the same page as index i in mTutorialDescription.
        /// </summary>
        public Dictionary<int, List<string>> mTutorials;

        public Dictionary<int, List<string>> mTutorialDescription;

		private static TutorialManager mInstance;
		private bool mInit = false;

		public static TutorialManager Instance
		{
			get
			{
				if (mInstance == null)	mInstance = new TutorialManager();
				return mInstance;
			}
		}

		private TutorialManager()
		{
		}

		public void Init()
		{
			if (!this.mInit)
			{
                mTutorials = new Dictionary<int, List<string>>();
                mTutorialDescription = new Dictionary<int, List<string>>();

                int levelNumber = 0;
                int pageCtr = 0;

                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load("./Content/xml/tutorial.xml");

				// doc.ChildNodes holds only top-level nodes, so tutorialList is read only when it
				// is the root element.
				foreach (XmlNode node in doc.ChildNodes)
				{
                    //If this node is the tutorialList node, read its tutorials
                    if (node.Name == "tutorialList")
					{
                        foreach (XmlNode tutorial in node.ChildNodes)
                        {
                            if (tutorial.Name == "tutorial")
                            {
                                // A level attribute of "1" becomes key 0; a tutorial without one
                                // reuses the previous tutorial's key, which is 0 for the first.
                                foreach (XmlAttribute attrib in tutorial.Attributes)
                                {
                                    if (attrib.Name == "level")
                                        levelNumber = System.Convert.ToInt32(attrib.Value) - 1;
                                }

                                // Dictionary.Add throws ArgumentException when two tutorials map
                                // to the same key, ending Init before mInit is set.
                                this.mTutorials.Add(levelNumber, new List<string>());
                                this.mTutorialDescription.Add(levelNumber, new List<string>());

                                pageCtr = 0;

                                //Now read its child nodes
                                foreach (XmlNode tutorialPage in tutorial.ChildNodes)
                                {
                                    // Every child node gets a slot, not only tutorialEntry, so
                                    // pageCtr keeps both lists aligned; an entry, a comment, then
                                    // an entry give three pages, with page 1 left as empty
                                    // strings.
                                    mTutorials[levelNumber].Add("");
                                    mTutorialDescription[levelNumber].Add("");

                                    if (tutorialPage.Name == "tutorialEntry")
                                    {
                                        foreach (XmlAttribute attrib in tutorialPage.Attributes)
                                        {
                                            if (attrib.Name == "text")
                                                this.mTutorialDescription[levelNumber][pageCtr] = attrib.Value;
                                            else if(attrib.Name == "texture")
                                                this.mTutorials[levelNumber][pageCtr] = attrib.Value;
                                        }
                                    }

                                    pageCtr++;                         
                                }
                            }             
                        }
                    }
				}

				this.mInit = true;
			}
		}

        public bool HasTutorial(int level)
        {
            if (mTutorials.ContainsKey(level))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the stored list itself, so caller edits change the manager's data; returns null
        /// when the level has no tutorial.
        /// </summary>
        public List<string> GetTutorialPanels(int level)
        {
            if(HasTutorial(level))
                return mTutorials[level];

            return null;
        }

        public List<string> GetTutorialDescription(int level)
        {
            if (HasTutorial(level))
                return mTutorialDescription[level];

            return null;
        }
    }
}

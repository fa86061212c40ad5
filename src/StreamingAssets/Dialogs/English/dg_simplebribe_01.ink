# encounter
# bribe
# fight
VAR exit = ""
VAR first_opponent = "cop"
VAR bribeAmount = 0
VAR money = 0
cop: Police. We've had complaints about this place.
cop: {bribeAmount} and we never came here.
* [Pay]
    ~ exit = "bribe"
    player: Take it.
    cop: Pleasure doing business.
* [Fight]
    ~ exit = "fight"
    player: Get out.
    cop: Your funeral.
-> END
